using System;

namespace LorvaTro.DAO
{
    /// <summary>
    /// A reader a user last passed, and when.
    /// </summary>
    public class UsersLastAccessACUs
    {
        public int SerialNumber { get; set; }
        public int SubAddress { get; set; }
        public DateTime? EventTime { get; set; }

        public UsersLastAccessACUs(int serialNumber, int subAddress, DateTime? eventTime)
        {
            SerialNumber = serialNumber;
            SubAddress = subAddress;
            EventTime = eventTime;
        }
    }
}
