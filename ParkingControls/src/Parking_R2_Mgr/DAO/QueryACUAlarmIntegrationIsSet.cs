/*
 * Type argument given with the query in IsAcuAlarmIntegrationSet; holds one nullable alarm input.
 */
namespace Parking_R2_Mgr.DAO
{
    public class QueryACUAlarmIntegrationIsSet
    {
        public int? AlarmInput { get; set; }

    }
}
