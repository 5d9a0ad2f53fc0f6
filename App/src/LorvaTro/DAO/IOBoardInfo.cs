using A;

namespace LorvaTro.DAO
{
    /// <summary>
    /// An I/O board output that drives a "parking full" lamp.
    /// </summary>
    public class IOBoardInfo
    {
        public AcuEntry IOBoard { get; set; }
        public int OutputIndex { get; set; }
        public int DepartmentId { get; set; }

        public IOBoardInfo(AcuEntry ioBoard, int outputIndex, int departmentId)
        {
            IOBoard = ioBoard;
            OutputIndex = outputIndex;
            DepartmentId = departmentId;
        }
    }
}
