using System.Collections.Generic;

namespace Parking_R2_Mgr.DAO
{
    public class OperatorInfo
    {
        /// <summary>
        /// Name of operator
        /// </summary>
        public string OperatorName { get; set; }
        /// <summary>
        /// The OpId of the operator
        /// </summary>
        public int OperatorID { get; set; }

        /// <summary>
        /// Dictionary containing all department IDs and their corresponding rights. 
        /// </summary>
        public Dictionary<int, DepartmentRights> AllDepartmentRights { get; private set; }

        /// <summary>
        /// The dictionary is created empty here and has no public setter, so callers fill it in
        /// place, keyed by department ID.
        /// </summary>
        public OperatorInfo()
        {
            AllDepartmentRights = new Dictionary<int, DepartmentRights>();
        }
    }
}
