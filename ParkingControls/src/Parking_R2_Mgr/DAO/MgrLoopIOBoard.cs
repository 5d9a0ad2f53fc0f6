namespace Parking_R2_Mgr.DAO
{
    /// <summary>
    /// This is the I/O board used for informing when a pardt enters or exits a parking. 
    /// When you want to configure an card to exit or to entrance event and need to select a specific loop because there are several, use this class, otherwise you can use 'MgrIOBoard'. 
    /// </summary>
    public class MgrLoopIOBoard : MgrIOBoard
    {
        /// <summary>
        /// ACU which is physically linked to the current loop. 
        /// </summary>
        public int ACU { get; set; }
        /// <summary>
        /// Reader (par) id that represent the physical entrance or exit of the parking lot, so that he can calculate how much time a user has spent inside. 
        /// </summary>
        public int ReaderId { get; set; }
        /// <summary>
        /// True if the current loop refers to the "To direction") entrance/exit (used when the user is leaving the parking lot.). False if the current loop refers to the "From direction" entrance/exit (used when the user enters a parking lot). 
        /// </summary>
        public bool IsInsideLoop { get; set; }
        /// <summary>
        /// Specific loop / coil index. Tells us which loop out of all of them (that Net2 has) is the one we want to specify an acu integration for. 
        /// </summary>
        public int CoilIndex { get; set; }

        /// <summary>
        /// These constructors set only the base board fields. ACU, ReaderId, IsInsideLoop and
        /// CoilIndex stay at their defaults (0 or false) until set.
        /// </summary>
        public MgrLoopIOBoard(bool isZallerenIOBoard) : base(isZallerenIOBoard)
        {
        }

        /// <summary>
        /// Copies the board through the base copy constructor, so loop fields are not taken from
        /// ioBoard even if it is a loop board.
        /// </summary>
        public MgrLoopIOBoard(MgrIOBoard ioBoard) : base(ioBoard)
        {
        }
    }
}
