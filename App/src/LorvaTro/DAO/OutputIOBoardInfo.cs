/*
 * Pairs an IO board index with an output index on that board; the constructor takes the board
 * index first, the reverse of the property order.
 */
namespace LorvaTro.DAO {
    public class OutputIOBoardInfo {
        public int OutputIndex {
            get;
            set;
        }

        public int IOBoardIndex {
            get;
            set;
        }

        public OutputIOBoardInfo(int boardIndex, int outputIdx) {
            OutputIndex = outputIdx;
            IOBoardIndex = boardIndex;
        }
    }
}
