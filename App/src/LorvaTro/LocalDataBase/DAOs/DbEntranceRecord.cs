/*
 * Holds one entrance row: the entrance time, user ids and name parts, three separate licence plate
 * strings, and integer provenance, parking and department values. It has no logic, and no property
 * gets a default beyond its type's own.
 */
using System;

namespace LorvaTro.LocalDatabase.DAOs
{
    public class DbEntranceRecord
    {
        public DateTime EntranceDt { get; set; }
        public int ZallerenUserId { get; set; }
        public string Uuid { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string AdminLicencePlate { get; set; }
        public string AccessLicencePlate { get; set; }
        public string ReadLicencePlate { get; set; }
        public int EntranceProvenance { get; set; }
        public int ExitProvenance { get; set; }
        public int ParkingIndex { get; set; }
        public int DepartmentId { get; set; }
        public int WebUserId { get; set; }
    }
}
