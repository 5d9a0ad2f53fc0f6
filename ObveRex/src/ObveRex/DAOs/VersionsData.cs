/*
 * A message with type "versions" carrying a Versions payload. Each new instance takes the next seq
 * from a class-wide counter, beginning at 2.
 */
namespace ObveRex.DAOs
{
    class VersionsData
    {

        public string type
        {
            get;
            set;
        }

        public int seq
        {
            get;
            set;
        }

        public Versions payLoad
        {
            get;
            set;
        }

        static int lastSeq = 1;

        public VersionsData()
        {
            this.seq = lastSeq = lastSeq + 1;
            this.type = "versions";
        }
    }
}
