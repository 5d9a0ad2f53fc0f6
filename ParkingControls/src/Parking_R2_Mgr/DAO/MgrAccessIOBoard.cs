namespace Parking_R2_Mgr.DAO
{
    /// <summary>
    /// This class is used for the IO board that has an integration for a door (ACU), used when a user is trying to walk into a Parking or exit it.  
    /// </summary>
    public class MgrAccessIOBoard : MgrIOBoard
    {
        /// <summary>
        /// The DepartmentId that this instance has integration for. 
        /// </summary>
        public int DepartmentId { get; set; }
        /// <summary>
        /// The ReaderId that this instance has integration for. 
        /// </summary>
        public int ReaderId { get; set; }
        /// <summary>
        /// The Id representing the parking the current instance belongs to. 
        /// </summary>
        public int ParkingIdx { get; set; }
        /// <summary>
        /// True if entrance is used when the STS signal is sent, otherwise when we want to use entry.  
        /// </summary>
        public bool IsEntranceSignal { get; set; }
        /// <summary>
        /// The selected ACU. 
        /// </summary>
        public int ACU { get; set; }

        /// <summary>
        /// The coil index this refers to. 
        /// </summary>
        public int CoilIndex { get; set; }

        public MgrAccessIOBoard(bool isZallerenIOBoard) : base(isZallerenIOBoard)
        {
        }

        public MgrAccessIOBoard(MgrIOBoard mgrBoard) : base(mgrBoard)
        {
        }

        /// <summary>
        /// Sets all access integration fields in one call. isEntrance goes into IsEntranceSignal.
        /// </summary>
        public void AddAccessIOInfo(int parkingIdx, int coilIdx, int acu, int readerId, int departmentId, bool isEntrance)
        {
            ParkingIdx = parkingIdx;
            CoilIndex = coilIdx;
            ACU = acu;
            ReaderId = readerId;
            DepartmentId = departmentId;
            IsEntranceSignal = isEntrance;
        }
    }
}
