using System;

namespace Exporters
{
    // Row shapes of the queries that ParkingDataService sends through ControllerProxy.b<T>(sql): one property per
    // column, in column order (the SQL texts are App.Keys.StringTable entries).
    public class QueryGetACUNames
    {
        /// <summary>
        /// Value-type columns are nullable here and in every shape below, so a NULL column is held
        /// as null; reading .Value on it throws.
        /// </summary>
        public int? SerialNumber { get; set; }
        public string ACUName { get; set; }
    }

    public class QueryGetAccessLevelNames
    {
        public int? AccessLevelID { get; set; }
        public string AccessLevelName { get; set; }
    }

    public class QueryGetAllUserIdsAndGUIDs
    {
        public int? UserID { get; set; }
        /// <summary>
        /// The GUID is kept as a string, not System.Guid, so comparisons against it are plain
        /// string comparisons.
        /// </summary>
        public string UserGUID { get; set; }
    }

    public class QueryGetCount
    {
        /// <summary>
        /// A NULL count arrives as null, not 0, so callers must decide what a missing count means.
        /// </summary>
        public int? Count { get; set; }
    }

    public class QueryGetDepartmentId
    {
        public int? DepartmentID { get; set; }
    }

    public class QueryGetDepartmentInfo
    {
        public int? DepartmentID { get; set; }
        public string DepartmentName { get; set; }
    }

    public class QueryGetDepartmentUsers
    {
        public int? UserID { get; set; }
        public string UserGUID { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
    }

    public class QueryGetEventDetails
    {
        public string EventDetails { get; set; }
    }

    public class QueryGetEventInfo
    {
        public int? EventID { get; set; }
        public int? SerialNumber { get; set; }
        public int? SubAddress { get; set; }
        public DateTime? EventTime { get; set; }
        public int? EventType { get; set; }
        public string EventDescription { get; set; }
        public string EventDetails { get; set; }
        public string Details2 { get; set; }
        public int? UserID { get; set; }
    }

    public class QueryGetHasAlarmACUs
    {
        public int? SerialNumber { get; set; }
    }

    public class QueryGetNet2UserInfo
    {
        public int? UserID { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public DateTime? ActivationDate { get; set; }
        public string PIN { get; set; }
        public string AccessLevelName { get; set; }
        public int? DepartmentID { get; set; }
        public string DepartmentName { get; set; }
        public string Telephone { get; set; }
        public string Extension { get; set; }
        public string Fax { get; set; }
        /// <summary>
        /// Active is a three-state flag: true, false or null when the column is NULL.
        /// </summary>
        public bool? Active { get; set; }
        public string Field1_100 { get; set; }
        public string Field2_100 { get; set; }
        public string Field3_50 { get; set; }
        public string Field4_50 { get; set; }
        public string Field5_50 { get; set; }
        public string Field6_50 { get; set; }
        public string Field7_50 { get; set; }
        public string Field8_50 { get; set; }
        public string Field9_50 { get; set; }
        public string Field10_50 { get; set; }
        public string Field11_50 { get; set; }
        public string Field12_50 { get; set; }
        public string Field13_Memo { get; set; }
        public string Field14_50 { get; set; }
        /// <summary>
        /// Like Active, these two flags can be null as well as true or false.
        /// </summary>
        public bool? AntiPassbackUser { get; set; }
        public bool? AlarmUser { get; set; }
        public int? AccessLevelID { get; set; }
    }

    /// <summary>
    /// Derives from QueryGetNet2UserInfo, so anything that takes the plain user row also accepts
    /// this one; it only adds Picture.
    /// </summary>
    public class QueryGetNet2UserInfoImg : QueryGetNet2UserInfo
    {
        /// <summary>
        /// The picture is carried as a string, not as bytes.
        /// </summary>
        public string Picture { get; set; }
    }

    public class QueryGetPeripheralIds
    {
        public int? SerialNumber { get; set; }
        public int? PeripheralID { get; set; }
        public int? SubAddress { get; set; }
    }

    public class QueryGetReaderName
    {
        public string ReaderName { get; set; }
    }

    public class QueryGetSerialNumber
    {
        public int? SerialNumber { get; set; }
    }

    public class QueryGetShortNet2UserInfo
    {
        public int? UserID { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string DepartmentName { get; set; }
    }

    /// <summary>
    /// Unlike the short shape above, this one has no MiddleName and no DepartmentName.
    /// </summary>
    public class QueryGetShortestNet2UserInfo
    {
        public int? UserID { get; set; }
        public string FirstName { get; set; }
        public string Surname { get; set; }
    }

    public class QueryGetUserField
    {
        public int? FieldNumber { get; set; }
        public string FieldName { get; set; }
    }

    public class QueryGetUserGUID
    {
        public string UserGUID { get; set; }
    }

    public class QueryGetUserHasAccessRights
    {
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
    }

    public class QueryGetUserId
    {
        public int? UserID { get; set; }
    }

    public class QueryGetUserInfoByDepartmentId
    {
        public int? UserID { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        /// <summary>
        /// CardNumber is a string here, while RecordKey holds its card number as an int, so passing
        /// one to the other needs a conversion.
        /// </summary>
        public string CardNumber { get; set; }
    }

    public class QueryGetUserLastAccessACUs
    {
        public int? EventID { get; set; }
        public int? SerialNumber { get; set; }
        public int? SubAddress { get; set; }
        public DateTime? EventTime { get; set; }
    }

    public class QueryGetUserNameDepartmentInfo
    {
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string DepartmentName { get; set; }
        public int? DepartmentID { get; set; }
        /// <summary>
        /// UserID comes after the name and department columns in this shape; since properties
        /// follow column order, moving it means changing the SQL too.
        /// </summary>
        public int? UserID { get; set; }
        public DateTime? ExpiryDate { get; set; }
    }

    public class QueryGetUserOverviewAnswer
    {
        public int? UserID { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string AccessLevelName { get; set; }
        public DateTime? ActivationDate { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public int? AccessLevelID { get; set; }
        public string CardNumber { get; set; }
        /// <summary>
        /// TokenType is a nullable int with no mapping to named values in this shape.
        /// </summary>
        public int? TokenType { get; set; }
        public bool? CardLost { get; set; }
    }

    public class QueryGetUserPresenceInfo
    {
        public int? UserID { get; set; }
        public string UserGUID { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        /// <summary>
        /// Two separate plates are held, one per column; either can be null independently.
        /// </summary>
        public string AdminLicencePlate { get; set; }
        public string AccessLicencePlate { get; set; }
    }

    public class QueryGetUsersByDepartmentId
    {
        public int? UserID { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
    }

    public class QueryGetUsersDepartmentIds
    {
        public int? UserID { get; set; }
        public int? DepartmentID { get; set; }
    }

    public class QueryGetVehicleIndex
    {
        public string CardNumber { get; set; }
    }

    public class QueryReadPeripheralInfo
    {
        public int? SerialNumber { get; set; }
        public int? SubAddress { get; set; }
    }
}
