/*
 * Type argument given with the query in GetDepartments; holds a nullable ID and a name.
 */
namespace Parking_R2_Mgr.DAO
{
    public class QueryGetAllDepartments
    {
        public int? DepartmentID { get; set; }

        public string DepartmentName { get; set; }
    }
}
