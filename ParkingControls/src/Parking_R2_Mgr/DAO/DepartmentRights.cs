namespace Parking_R2_Mgr.DAO
{
    /// <summary>
    /// Represents the rights the operator has for the specified department. 
    /// </summary>
    public class DepartmentRights
    {
        /// <summary>
        /// The DepartmentID this is referring to. 
        /// </summary>
        public int DepartmentID { get; set; }

        /// <summary>
        /// The name of the department the rights refer to. 
        /// </summary>
        public string DepartmentName { get; }

        /// <summary>
        /// The rights if the operator for this department. 
        /// </summary>
        public Rights Rights { get; }

        /// <summary>
        /// Note that the argument order (passing, adjust, view, management) differs from the
        /// property order in Rights, so callers must match it by position.
        /// </summary>
        public DepartmentRights(int departmentId, string departmentName, 
            bool allowPassing, bool allowAdjustCounter, bool allowView, bool visitorManagement)
        {
            DepartmentID = departmentId;
            DepartmentName = departmentName;
            Rights = new Rights() { AdjustCounter = allowAdjustCounter, AllowPassing = allowPassing,  ViewValues = allowView, UserManagement = visitorManagement };
        }

        /// <summary>
        /// Department with no rights granted, because Rights defaults to all false.
        /// </summary>
        public DepartmentRights(int departmentId, string departmentName)
        {
            DepartmentID = departmentId;
            DepartmentName = departmentName;
            Rights = new Rights();
        }
    }
}
