using System;

namespace Parking_R2_Mgr.DAO
{
    public class DepartmentTimeManagement
    {
        /// <summary>
        /// Department ID of this instance
        /// </summary>
        public int DepartmentId { get; set; }
        /// <summary>
        /// Department name of this instance
        /// </summary>
        public string DepartmentName { get; set; }
        /// <summary>
        /// Is allowed time management enabled for this department
        /// </summary>
        public bool IsEnabled { get; set; }
        /// <summary>
        /// The maximum time users can spend in the parking after entering
        /// </summary>
        public TimeSpan MaxAllowedTime { get; set; }
        /// <summary>
        /// The parking ID of this managed department
        /// </summary>
        public int ParkingIdx { get; set; }

        /// <summary>
        /// Zero or negative minutes disable the limit. A negative value still goes into
        /// MaxAllowedTime, so check IsEnabled before using it.
        /// </summary>
        public DepartmentTimeManagement(int departmentId, string departmentName, int numberOfMinutes, int parkingIdx)
        {
            DepartmentId = departmentId;
            DepartmentName = departmentName;
            IsEnabled = numberOfMinutes > 0;
            MaxAllowedTime = TimeSpan.FromMinutes(numberOfMinutes);
            ParkingIdx = parkingIdx;
        }
    }
}
