using System;
using System.Linq;

namespace LorvaTro.DAO
{
    /// <summary>
    /// A user's name with the department the user belongs to.
    /// </summary>
    public class UserNameDepartmentInfo
    {
        public int UserId { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string DepartmentName { get; set; }
        public int DepartmentId { get; set; }
        public DateTime ExpiryDate { get; set; }

        /// <summary>
        /// Blank or whitespace parts are dropped, so "Ann", null, "Lee" gives "Ann Lee". All blank
        /// gives "".
        /// </summary>
        public string GetFullName()
        {
            return string.Join(" ", new[] { FirstName, MiddleName, Surname }.Where(n => !string.IsNullOrWhiteSpace(n)));
        }
    }
}
