// Stand-in for the access-control system's client library: a user record with its custom fields.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Net2Base.DAO
{
    public class Net2UserInfo
    {
        public static readonly DateTime SMALLEST_START_DATE = new DateTime(1900, 1, 1);
        public static readonly DateTime NEVER_EXPIRES_DATE = new DateTime(9999, 12, 31);

        public Net2UserInfo()
        {
        }

        public Net2UserInfo(int userId)
        {
            UserId = userId;
        }

        public int UserId { get; set; }
        public int AccessLevelId { get; set; }
        public string AccessLevelName { get; set; }
        public int DepartmentId { get; set; }
        public string DepartmentName { get; set; }
        public bool AntiPassbackUser { get; set; }
        public bool AlarmUser { get; set; }
        public bool Active { get; set; }
        public bool LockDownUser { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string Telephone { get; set; }
        public string Extension { get; set; }
        public string Fax { get; set; }
        public string PinCode { get; set; }
        public DateTime? ActivationDate { get; set; }
        public DateTime? ExpiryDate { get; set; }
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

        public string GetFullName()
        {
            return string.Join(" ", new[] { FirstName, MiddleName, Surname }.Where(n => !string.IsNullOrWhiteSpace(n)));
        }

        /// <summary>The 14 custom field values in field order.</summary>
        public IEnumerable<string> GetCustomFieldValues()
        {
            return new[] { Field1_100, Field2_100, Field3_50, Field4_50, Field5_50, Field6_50, Field7_50, Field8_50,
                Field9_50, Field10_50, Field11_50, Field12_50, Field13_Memo, Field14_50 };
        }

        /// <summary>The custom field values with null given as "".</summary>
        public string[] GetCustomFieldValuesNoZero()
        {
            return GetCustomFieldValues().Select(v => v ?? "").ToArray();
        }

        /// <summary>Sets the field named <paramref name="fieldName"/> (e.g. "Field3_50"), cut to <paramref name="maxLength"/>.</summary>
        public void SetValueByFieldName(string value, string fieldName, int maxLength)
        {
            PropertyInfo property = GetType().GetProperty(fieldName);
            if (value != null && value.Length > maxLength)
                value = value.Substring(0, maxLength);
            property.SetValue(this, value, null);
        }

        /// <summary>The length a field holds, from its name ("Field1_100" holds 100; a memo 4000).</summary>
        public static int GetFieldLengthByName(string fieldName)
        {
            int length;
            return int.TryParse(fieldName.Substring(fieldName.LastIndexOf('_') + 1), out length) ? length : 4000;
        }
    }
}
