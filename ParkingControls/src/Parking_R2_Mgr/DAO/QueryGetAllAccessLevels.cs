/*
 * Type argument given with the query in GetAccessLevels; holds a nullable ID and a name.
 */
namespace Parking_R2_Mgr.DAO
{
    public class QueryGetAllAccessLevels
    {
        public int? AccessLevelID { get; set; }
        public string AccessLevelName { get; set; }

    }
}
