[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Parking.Tests")]

namespace Bridge
{
    using Net2SrvBase;
    using System.IO;
    using System.Reflection;

    /// <summary>The bridge's program: hands ServerService to the service framework.</summary>
    class Launcher : BaseProgram<C.ServerContext>
    {
        /// <summary>Handles the main function of the program.</summary>
        /// <param name="args">The arguments: the data folder.</param>
        public static void Main(string[] args)
        {
            SetService(Assembly.GetExecutingAssembly(), ServerSettings.ServiceName, ServerSettings.ApplicationName, ServerSettings.ApplicationName);

            // ServerService moves the working directory to the program's folder, so the data folder
            // is made absolute first.
            if (args.Length > 0)
            {
                args[0] = Path.GetFullPath(args[0]);
            }
            SetLogic(new ServerService());

            // Blocks for the life of the program.
            HandleMain(args);
        }
    }
}
