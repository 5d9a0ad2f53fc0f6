/*
 * Holds a department id and name; CreationDt defaults to the local time (DateTime.Now) when the
 * object is built.
 */
using System;

namespace LorvaTro.LocalDatabase.DAOs
{
    public class DbDepartmentInfo
    {
        public DateTime CreationDt { get; set; }
        public int DepartmentId { get; set; }
        public string DepartmentName { get; set; }

        public DbDepartmentInfo()
        {
            CreationDt = DateTime.Now;
        }
    }
}
