// Stand-in for the access-control server's client library: users, their tokens (cards, licence plates: token type 7)
// and the persistent items (objects the service and the setup program store on the server under a key and a name).
using System;
using System.Data;
using System.Drawing;
using System.IO;
using Newtonsoft.Json;

namespace B
{
    public partial class ControllerProxy
    {
        private static readonly JsonSerializerSettings StoreFormat = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        private static readonly string[] FieldColumns = { "Field1_100", "Field2_100", "Field3_50", "Field4_50", "Field5_50", "Field6_50", "Field7_50",
            "Field8_50", "Field9_50", "Field10_50", "Field11_50", "Field12_50", "Field13_Memo", "Field14_50" };

        /// <summary>Length of the PINs the server hands out.</summary>
        public int ag()
        {
            return int.Parse(SystemInfo("PinLength"));
        }

        /// <summary>Adds a user; returns the new id (0 on failure).</summary>
        public int A(int accessLevelId, int departmentId, bool antiPassback, bool alarmUser, string firstName, string middleName, string surname, string telephone, string extension, string pin, string reserved, DateTime activationDate, bool active, string fax, DateTime expiryDate, string[] fields, Image image, bool lockDown)
        {
            return WriteUser(0, accessLevelId, departmentId, antiPassback, alarmUser, firstName, middleName, surname, telephone, extension, pin, activationDate, active, fax, expiryDate, fields, image, true, lockDown);
        }

        /// <summary>Saves a user.</summary>
        public bool A(int userId, int accessLevelId, int departmentId, bool antiPassback, bool alarmUser, string firstName, string middleName, string surname, string telephone, string extension, string pin, string reserved, DateTime activationDate, bool active, string fax, DateTime expiryDate, string[] fields, Image image, bool updateImage, bool lockDown)
        {
            return WriteUser(userId, accessLevelId, departmentId, antiPassback, alarmUser, firstName, middleName, surname, telephone, extension, pin, activationDate, active, fax, expiryDate, fields, image, updateImage, lockDown) > 0;
        }

        /// <summary>Updates a user.</summary>
        public bool a(int userId, int accessLevelId, int departmentId, bool antiPassback, bool alarmUser, string firstName, string middleName, string surname, string telephone, string extension, string pin, string reserved, DateTime activationDate, bool active, string fax, DateTime expiryDate, string[] fields, Image image, bool updateImage, bool lockDown)
        {
            return WriteUser(userId, accessLevelId, departmentId, antiPassback, alarmUser, firstName, middleName, surname, telephone, extension, pin, activationDate, active, fax, expiryDate, fields, image, updateImage, lockDown) > 0;
        }

        /// <summary>Saves a user's details (no image).</summary>
        public void a(int userId, int accessLevelId, int departmentId, bool antiPassback, bool alarmUser, string firstName, string middleName, string surname, string telephone, string extension, string pin, DateTime activationDate, bool active, string fax, DateTime expiryDate, string[] fields)
        {
            WriteUser(userId, accessLevelId, departmentId, antiPassback, alarmUser, firstName, middleName, surname, telephone, extension, pin, activationDate, active, fax, expiryDate, fields, null, false, false);
        }

        /// <summary>Inserts (userId 0) or updates a user; a null custom field keeps its value. Returns the user id, 0 on failure.</summary>
        private int WriteUser(int userId, int accessLevelId, int departmentId, bool antiPassback, bool alarmUser, string firstName, string middleName, string surname, string telephone, string extension, string pin, DateTime activationDate, bool active, string fax, DateTime expiryDate, string[] fields, Image image, bool updateImage, bool lockDown)
        {
            try
            {
                lock (dbLock)
                {
                    if (userId <= 0)
                    {
                        Execute("INSERT INTO Users (UserGUID) VALUES (@p0)", Guid.NewGuid().ToString());
                        userId = Convert.ToInt32(Scalar("SELECT MAX(UserID) FROM Users"));
                    }
                    else if (Scalar("SELECT UserID FROM Users WHERE UserID = @p0", userId) == null)
                    {
                        lastError = "unknown user " + userId;
                        return 0;
                    }
                    Execute("UPDATE Users SET AccessLevelID = @p1, DepartmentID = @p2, AntiPassbackUser = @p3, AlarmUser = @p4, FirstName = @p5, MiddleName = @p6, " +
                        "Surname = @p7, Telephone = @p8, Extension = @p9, PIN = @p10, ActivationDate = @p11, Active = @p12, Fax = @p13, ExpiryDate = @p14, LockDownUser = @p15 WHERE UserID = @p0",
                        userId, accessLevelId, departmentId, antiPassback ? 1 : 0, alarmUser ? 1 : 0, firstName, middleName, surname, telephone, extension, pin,
                        Stamp(activationDate), active ? 1 : 0, fax, Stamp(expiryDate), lockDown ? 1 : 0);
                    int offset = fields != null && fields.Length > FieldColumns.Length ? 1 : 0;
                    for (int i = 0; fields != null && i < FieldColumns.Length && i + offset < fields.Length; i++)
                    {
                        if (fields[i + offset] != null) { Execute("UPDATE Users SET " + FieldColumns[i] + " = @p1 WHERE UserID = @p0", userId, fields[i + offset]); }
                    }
                    if (updateImage)
                    {
                        Execute("UPDATE Users SET Picture = @p1 WHERE UserID = @p0", userId, ImageText(image));
                    }
                }
                LogCommand("SaveUser", string.Format("user={0} name={1} {2} department={3} accessLevel={4}", userId, firstName, surname, departmentId, accessLevelId));
                return userId;
            }
            catch (Exception e)
            {
                lastError = e.Message;
                log.Warn("access-control stand-in: saving user failed", e);
                return 0;
            }
        }

        private static string ImageText(Image image)
        {
            if (image == null) { return null; }
            using (MemoryStream stream = new MemoryStream())
            {
                image.Save(stream, System.Drawing.Imaging.ImageFormat.Jpeg);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>Deletes a user and the user's tokens.</summary>
        public void n(int userId)
        {
            Execute("DELETE FROM Cards WHERE UserID = @p0; DELETE FROM Users WHERE UserID = @p0", userId);
            LogCommand("DeleteUser", "user=" + userId);
        }

        /// <summary>Releases a user's tokens (its only caller assigns the user's tokens again right after).</summary>
        public void u(int userId)
        {
            Execute("DELETE FROM Cards WHERE UserID = @p0", userId);
            LogCommand("ResetUserState", "user=" + userId);
        }

        /// <summary>A user's tokens: columns CardNumber, CardLost, TokenType.</summary>
        public DataSet V(int userId)
        {
            return Query("SELECT CardNumber, CardLost, TokenType FROM Cards WHERE UserID = @p0 ORDER BY TokenType, CardNumber", userId);
        }

        /// <summary>Marks a token as lost (or found).</summary>
        public void A(string token, int userId, int tokenType, bool lost)
        {
            Execute("UPDATE Cards SET CardLost = @p2 WHERE CardNumber = @p0 AND TokenType = @p1", token, tokenType, lost ? 1 : 0);
            LogCommand("TokenLost", string.Format("token={0} type={1} user={2} lost={3}", token, tokenType, userId, lost));
        }

        /// <summary>The user id owning a token, as text; empty when the token is free.</summary>
        public string a(string token, int tokenType)
        {
            object owner = Scalar("SELECT UserID FROM Cards WHERE CardNumber = @p0 AND TokenType = @p1", token, tokenType);
            return owner == null ? string.Empty : Convert.ToString(owner);
        }

        /// <summary>Assigns a token to a user.</summary>
        public bool A(string token, int tokenType, int userId)
        {
            try
            {
                Execute("INSERT OR REPLACE INTO Cards (CardNumber, TokenType, UserID, CardLost) VALUES (@p0, @p1, @p2, 0)", token, tokenType, userId);
                LogCommand("AssignToken", string.Format("token={0} type={1} user={2}", token, tokenType, userId));
                return true;
            }
            catch (Exception e)
            {
                lastError = e.Message;
                return false;
            }
        }

        /// <summary>Deletes a token.</summary>
        public void h(string token)
        {
            Execute("DELETE FROM Cards WHERE CardNumber = @p0", token);
            LogCommand("DeleteToken", "token=" + token);
        }

        /// <summary>Stores an object under a key and a name (as JSON text that names its type).</summary>
        public void A(string key, string name, object item)
        {
            Execute("INSERT OR REPLACE INTO PersistentItems (StoreKey, ItemName, Data) VALUES (@p0, @p1, @p2)", key, name,
                JsonConvert.SerializeObject(item, typeof(object), StoreFormat));
            LogCommand("SetPersistentItem", string.Format("key={0} name={1}", key, name));
        }

        public void a(string key, string name, object item)
        {
            A(key, name, item);
        }

        /// <summary>The setup program's name for storing an object.</summary>
        public void SetPersistentItem(string key, string name, object item)
        {
            A(key, name, item);
        }

        /// <summary>The object stored under a key and a name, null when none.</summary>
        public object b(string key, string name)
        {
            string data = Scalar("SELECT Data FROM PersistentItems WHERE StoreKey = @p0 AND ItemName = @p1", key, name) as string;
            return data == null ? null : JsonConvert.DeserializeObject(data, StoreFormat);
        }

        public T B<T>(string key, string name)
        {
            object item = b(key, name);
            return item is T ? (T)item : default(T);
        }
    }
}
