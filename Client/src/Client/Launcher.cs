namespace Client
{
    using log4net;
    using Net2SrvBase;
    using LorvaTro.Logic;
    using System.Reflection;

    /// <seealso cref="Net2SrvBase.BaseProgram{C.ServerContext}" />
    class Launcher : BaseProgram<C.ServerContext>
    {
        /// <summary>Handles the main function of the program.</summary>
        /// <param name="args">The arguments.</param>
        public static void Main(string[] args)
        {
            // Registers the service identity from this assembly before anything is logged or run.
            SetService(Assembly.GetExecutingAssembly(), Text.EncodedStrings.GetString0(), Text.EncodedStrings.GetString1(), Text.EncodedStrings.GetString2());
            a.StartupLog.A(Text.EncodedStrings.GetString3());

            // The plugin handler must be attached to the logic before SetLogic hands it to the
            // base program.
            MainLogic mainLogic = new MainLogic();
            ServiceHandler pluginHandler = new ServiceHandler();
            
            mainLogic.SetPluginHandler(pluginHandler);
            SetLogic(mainLogic);

            // Blocks for the life of the program, so the next log entry marks shutdown.
            HandleMain(args);

            a.StartupLog.A(Text.EncodedStrings.GetString4());
        }

        #region Constructor

        /// <summary>The logger of this class</summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>Initializes a new instance of the <see cref="Launcher"/> class.</summary>
        public Launcher()
		{
		}

		#endregion
	}
}
