// Stand-in for the access-control system's client library: one row of the access-control event log.
using System;

namespace Net2Base.DAO
{
    public class Net2LogRecord
    {
        public int EventID { get; set; }
        public int? EventTypeID { get; set; }
        public int? EventSubTypeID { get; set; }
        public DateTime? EventTime { get; set; }
        public int? UserID { get; set; }
        public int? DepartmentID { get; set; }
        public int? SerialNumber { get; set; }
        public int? SubAddress { get; set; }
        public int? CardNumber { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string EventTypeDescription { get; set; }
        public string EventSubTypeDescription { get; set; }
        public string EventDetails { get; set; }
        public string PeripheralName { get; set; }

        public Net2LogRecord GetClone()
        {
            return (Net2LogRecord)MemberwiseClone();
        }
    }
}
