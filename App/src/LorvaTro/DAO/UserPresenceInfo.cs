using System;
using System.Collections.Generic;
using System.Linq;

namespace LorvaTro.DAO
{
    /// <summary>
    /// One user present in a parking: who, with which plates, since when and how the user came in.
    /// </summary>
    public class UserPresenceInfo
    {
        public int UserId { get; set; }
        public string UserUuId { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string AdminLicencePlate { get; set; }
        public string AccessLicencePlate { get; set; }
        public string ReadLicencePlate { get; set; }
        public DateTime EntranceTime { get; set; }
        public UserEntranceProvenance EntranceProvenance { get; set; }
        /// <summary>
        /// Every constructor leaves this at NOT_SET_EXIT; it changes only when set.
        /// </summary>
        public UserExitProvenance ExitProvenance { get; set; } = UserExitProvenance.NOT_SET_EXIT;

        /// <summary>
        /// Same rule as GetFullName: blank parts are dropped, so "Ann", "", "Lee" gives "Ann Lee".
        /// </summary>
        public string FullName
        {
            get { return string.Join(" ", new[] { FirstName, MiddleName, Surname }.Where(n => !string.IsNullOrWhiteSpace(n))); }
        }

        /// <summary>
        /// EntranceProvenance stays at the enum value 0 and EntranceTime at MinValue.
        /// </summary>
        public UserPresenceInfo()
        {
        }

        public UserPresenceInfo(int userId)
        {
            UserId = userId;
        }

        public UserPresenceInfo(int userId, int entranceProvenance, string userUuId, string firstName, string middleName,
            string surname, string adminLicencePlate, string accessLicencePlate, string readLicencePlate, DateTime entranceTime)
        {
            UserId = userId;
            // The cast is not checked, so a number with no matching member is kept as that number.
            EntranceProvenance = (UserEntranceProvenance)entranceProvenance;
            UserUuId = userUuId;
            FirstName = firstName;
            MiddleName = middleName;
            Surname = surname;
            AdminLicencePlate = adminLicencePlate;
            AccessLicencePlate = accessLicencePlate;
            ReadLicencePlate = readLicencePlate;
            EntranceTime = entranceTime;
        }

        public override string ToString()
        {
            // The exit provenance is not printed, and the time shows only to the second.
            return string.Format("UserId: {0}, uuid: {1}, name: '{2}', plates: '{3}'/'{4}'/'{5}', entered: {6:yyyy-MM-dd HH:mm:ss} ({7})",
                UserId, UserUuId, FullName, AdminLicencePlate, AccessLicencePlate, ReadLicencePlate, EntranceTime, EntranceProvenance);
        }
    }

    /// <summary>
    /// The users present in one department of a parking.
    /// </summary>
    public class DepartmentPresenceInfo
    {
        public int DepartmentId { get; set; }
        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        public List<UserPresenceInfo> LstPresenceInfo { get; set; } = new List<UserPresenceInfo>();

        public DepartmentPresenceInfo(int departmentId)
        {
            DepartmentId = departmentId;
        }
    }

    /// <summary>
    /// The users present in one parking, per department.
    /// </summary>
    public class ParkingPresenceInfo
    {
        public int ParkingIndex { get; set; }
        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        public List<DepartmentPresenceInfo> LstDepartmentPresenceInfo { get; set; } = new List<DepartmentPresenceInfo>();

        public ParkingPresenceInfo(int parkingIndex)
        {
            ParkingIndex = parkingIndex;
        }
    }

    /// <summary>
    /// The users present in all parkings, and the latest entrance among them.
    /// </summary>
    public class AllParkingPresenceInfo
    {
        public DateTime LastSaveDateTime { get; set; }
        public List<ParkingPresenceInfo> LstAllParkingPresenceInfo { get; set; } = new List<ParkingPresenceInfo>();
    }

    /// <summary>
    /// A present user as a browser's parking details list shows it.
    /// </summary>
    public class ParkingDurationDetail
    {
        public DateTime time { get; set; }
        public string uuid { get; set; }
        public string firstName { get; set; }
        public string middleName { get; set; }
        public string surName { get; set; }
        public string adminPlate { get; set; }
        public string readPlate { get; set; }
        public int userType { get; set; }

        /// <summary>
        /// A shallow copy is enough, because every field is a value type or an immutable string.
        /// </summary>
        public ParkingDurationDetail Clone()
        {
            return (ParkingDurationDetail)MemberwiseClone();
        }
    }
}
