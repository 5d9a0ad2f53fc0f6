/*
 * Type argument given with the query in HasKeyboard; holds one nullable keypad type ID.
 */
namespace Parking_R2_Mgr.DAO
{
    public class QueryReaderHasKeyBoard
    {
        public int? KeypadTypeID { get; set; }
    }
}
