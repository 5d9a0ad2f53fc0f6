// Stand-in for the maker's service framework: the context of a hosted service (its identity, its logic and
// its data folder), shared by the console host (Net2SrvBase.BaseProgram) and the Windows service host (b.ServiceBase).
using System.Reflection;

namespace C
{
    public class ServerContext
    {
        public static ServerContext Current { get; set; }

        public Assembly Assembly { get; set; }

        public string ServiceName { get; set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public string DataFolder { get; set; }

        public Net2SrvBase.BaseLogic Logic { get; set; }
    }
}
