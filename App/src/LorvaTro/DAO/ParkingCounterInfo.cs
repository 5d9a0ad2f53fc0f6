using System;

namespace LorvaTro.DAO
{
    /// <summary>
    /// One department's counter in one parking: how many of its users are present and how many may be.
    /// Stored (inside DictParkingCounterInfo) as a persistent item, so it stays serializable.
    /// </summary>
    [Serializable]
    public class ParkingCounterInfo
    {
        public int ParkingIdx { get; set; }
        public int DepartmentId { get; set; }
        public string DepartmentName { get; set; }
        public int ElevatorStatus { get; set; }
        public int MaxAllowed { get; set; }
        public int MinAllowed { get; set; }
        public int CurrentlyPresent { get; set; }
        public int MaxAllowedPresenceTimeInMinutes { get; set; }

        public ParkingCounterInfo()
        {
        }

        public ParkingCounterInfo(int parkingIdx, int departmentId, int elevatorStatus, string departmentName, int maxAllowed, int minAllowed, int currentlyPresent)
        {
            ParkingIdx = parkingIdx;
            DepartmentId = departmentId;
            ElevatorStatus = elevatorStatus;
            DepartmentName = departmentName;
            MaxAllowed = maxAllowed;
            MinAllowed = minAllowed;
            CurrentlyPresent = currentlyPresent;
        }

        public ParkingCounterInfo Clone()
        {
            return (ParkingCounterInfo)MemberwiseClone();
        }

        public override string ToString()
        {
            return string.Format("ParkingIdx: {0}, DepartmentId: {1} ('{2}'), present: {3}, max: {4}", ParkingIdx, DepartmentId, DepartmentName, CurrentlyPresent, MaxAllowed);
        }
    }
}
