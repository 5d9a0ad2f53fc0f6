namespace Parking_R2_Mgr.DAO
{
    public class OutputIOBoard
    {
        /// <summary>
        /// The IOBoard instance that this output board refers to. 
        /// </summary>
        public MgrIOBoard IOBoard { get; set; }

        /// <summary>
        /// The actual output coil index - not to be confused with 'IOBoard.ModuleType' which represents the physical module type. 
        /// </summary>
        public int CoilIndex { get; set; } = -1;

        /// <summary>
        /// Stores a copy of the board, so later changes to the caller's instance do not affect this
        /// output.
        /// </summary>
        public OutputIOBoard(MgrIOBoard ioBoard)
        {
            IOBoard = new MgrIOBoard(ioBoard);
        }

        /// <summary>
        /// CoilIndex stays -1 unless a coil is given here, which marks no coil selected.
        /// </summary>
        public OutputIOBoard(MgrIOBoard ioBoard, int outputCoilIndex)
        {
            IOBoard = new MgrIOBoard(ioBoard);
            CoilIndex = outputCoilIndex;
        }

        public OutputIOBoard(MgrICPConModule mod)
        {
            IOBoard = new MgrIOBoard(mod);
        }
    }
}
