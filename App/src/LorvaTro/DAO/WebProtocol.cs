using System;
using System.Collections.Generic;

namespace LorvaTro.DAO
{
    /// <summary>
    /// Base of the answers sent to a browser: the message type and the sequence number it answers.
    /// </summary>
    public class Answer_t
    {
        /// <summary>
        /// Only derived types can set this; a plain Answer_t leaves it null.
        /// </summary>
        public String type { get; protected set; }
        public Int32 seq { get; set; }

        /// <summary>
        /// seq is the number of the request this answers.
        /// </summary>
        public Answer_t(Int32 seq)
        {
            this.seq = seq;
        }
    }

    public class SerialName
    {
        public Int32 address { get; set; }
        public String name { get; set; }

        /// <summary>
        /// Leaves address at 0 and name null.
        /// </summary>
        public SerialName()
        {
        }

        public SerialName(Int32 address, String name)
        {
            this.address = address;
            this.name = name;
        }
    }

    public class Token_t
    {
        public Int32 type { get; set; }
        public String value { get; set; }
        public Boolean isLost { get; set; }
    }

    public class ParkingDurationPayload
    {
        public Int32 departmentId { get; set; }
        public Int32 parkingId { get; set; }
        public List<ParkingDurationDetail> entries { get; set; }
    }

    public class DepartmentId_t
    {
        public Int32 departmentId { get; set; }
    }

    public class UserId_t
    {
        public Int32 userId { get; set; }
    }

    public class ParkingDepartment_t
    {
        public Int32 parkingId { get; set; }
        public Int32 departmentId { get; set; }
    }

    public class UserState_t
    {
        public Boolean isPresent { get; set; }
        public Int32 parkingId { get; set; }
        public Int32 departmentId { get; set; }
        public String uuid { get; set; }
    }

    public class ParkingDetailsOnOff
    {
        public Int32 parkingId { get; set; }
        public Int32 departmentId { get; set; }
        public Boolean on { get; set; }
    }

    /// <summary>
    /// Same fields as AddUserRequest, but with the user's id in place of a department.
    /// </summary>
    public class UserInfoAnwerPayload
    {
        public Int32 id { get; set; }
        public Int32 accessLevelId { get; set; }
        public String firstName { get; set; }
        public String middleName { get; set; }
        public String surName { get; set; }
        public String telephone { get; set; }
        public String extension { get; set; }
        public String fax { get; set; }
        /// <summary>
        /// Nullable, so a missing PIN differs from a PIN of 0.
        /// </summary>
        public Int32? pin { get; set; }
        public String activateDate { get; set; }
        public String expiryDate { get; set; }
        public Boolean isAlarmUser { get; set; }
        public Boolean isAntiPassback { get; set; }
        public Boolean isLockdownExempt { get; set; }
        public String image { get; set; }
        public List<String> fields { get; set; }
        public List<Token_t> tokens { get; set; }
    }

    /// <summary>
    /// A browser's request to add a user (fields: the 14 custom fields in field order).
    /// </summary>
    public class AddUserRequest
    {
        public Int32 departmentId { get; set; }
        public Int32 accessLevelId { get; set; }
        public String firstName { get; set; }
        public String middleName { get; set; }
        public String surName { get; set; }
        public String telephone { get; set; }
        public String extension { get; set; }
        public String fax { get; set; }
        public Int32? pin { get; set; }
        /// <summary>
        /// Dates travel as strings; nothing here parses or checks them.
        /// </summary>
        public String activateDate { get; set; }
        public String expiryDate { get; set; }
        public Boolean isAlarmUser { get; set; }
        public Boolean isAntiPassback { get; set; }
        public Boolean isLockdownExempt { get; set; }
        public String image { get; set; }
        public List<String> fields { get; set; }
        public List<Token_t> tokens { get; set; }
    }

    /// <summary>
    /// An add request plus the id of the user to change; departmentId is carried as well.
    /// </summary>
    public class ModifyUserRequest : AddUserRequest
    {
        public Int32 id { get; set; }
    }
}
