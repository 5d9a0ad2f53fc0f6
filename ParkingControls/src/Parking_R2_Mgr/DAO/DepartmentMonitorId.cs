namespace Parking_R2_Mgr.DAO
{
    /// <summary>
    /// Contains department and monitor information
    /// </summary>
    public class DepartmentMonitorId
    {
        /// <summary>
        /// Department ID
        /// </summary>
        public int DepartmentId { get; set; }
        /// <summary>
        /// Name of department
        /// </summary>
        public string DepartmentName { get; set; }
        /// <summary>
        /// Monitor ID
        /// </summary>
        public int MonitorId { get; set; }

        /// <summary>
        /// Plain holder that pairs a department with the monitor assigned to it.
        /// </summary>
        public DepartmentMonitorId(int departmentId, string departmentName, int monitorId)
        {
            DepartmentId = departmentId;
            DepartmentName = departmentName;
            MonitorId = monitorId;
        }
    }
}
