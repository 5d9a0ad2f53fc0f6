// Stand-in for the maker's service framework: the program side of a service. It keeps the service's identity
// and logic (C.ServerContext) and runs the logic as a console service on the data folder given as first
// argument until Ctrl+C (SIGINT), end of input or SIGTERM; under the Windows service manager it runs the assembly's
// b.ServiceBase class instead.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using log4net;

namespace Net2SrvBase
{
    public class BaseProgram<TContext> where TContext : C.ServerContext, new()
    {
        private static readonly ILog Log = LogManager.GetLogger("BaseProgram");

        protected static readonly TContext Context = new TContext();

        public static void SetService(Assembly assembly, string serviceName, string displayName, string description)
        {
            if (!LogManager.GetRepository().Configured)
                log4net.Config.BasicConfigurator.Configure();
            Context.Assembly = assembly;
            Context.ServiceName = serviceName;
            Context.DisplayName = displayName;
            Context.Description = description;
            C.ServerContext.Current = Context;
        }

        public static void SetLogic(BaseLogic logic)
        {
            Context.Logic = logic;
        }

        /// <summary>Runs the service until it is stopped.</summary>
        public static void HandleMain(string[] args)
        {
            Context.DataFolder = Path.GetFullPath(args.Length > 0 ? args[0] : AppDomain.CurrentDomain.BaseDirectory);
            C.ServerContext.Current = Context;

            if (Environment.OSVersion.Platform == PlatformID.Win32NT && !Environment.UserInteractive)
            {
                Type serviceType = Context.Assembly?.GetTypes().FirstOrDefault(t => typeof(b.ServiceBase<TContext>).IsAssignableFrom(t) && !t.IsAbstract);
                if (serviceType != null)
                {
                    System.ServiceProcess.ServiceBase.Run((System.ServiceProcess.ServiceBase)Activator.CreateInstance(serviceType));
                    return;
                }
            }
            RunInConsole();
        }

        private static void RunInConsole()
        {
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                Log.Info("Ctrl+C: the service stops.");
                stop.Set();
            };
            Thread input = new Thread(() =>
            {
                try
                {
                    while (Console.In.ReadLine() != null)
                    {
                    }
                }
                catch (Exception)
                {
                }
                Log.Info("End of input: the service stops.");
                stop.Set();
            });
            input.IsBackground = true;
            input.Start();
            WatchSignals(stop);

            BaseLogic logic = Context.Logic;
            logic.StopRequested = () => stop.Set();
            try
            {
                Log.InfoFormat("Starting '{0}' on data folder '{1}'.", Context.DisplayName, Context.DataFolder);
                logic.Start(Context.DataFolder);
            }
            catch (Exception)
            {
                Environment.ExitCode = 1;
                return;
            }
            Log.Info("Running: Ctrl+C or end of input stops the service.");
            stop.WaitOne();
            logic.Stop();
        }

        /// <summary>Under Mono, Ctrl+C (SIGINT) and SIGTERM are seen through Mono.Posix's UnixSignal, which the runtime ships.</summary>
        private static void WatchSignals(ManualResetEvent stop)
        {
            const string posix = ", Mono.Posix, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756";
            Type signalType = Type.GetType("Mono.Unix.UnixSignal" + posix);
            Type signumType = Type.GetType("Mono.Unix.Native.Signum" + posix);
            if (signalType == null || signumType == null)
                return;
            foreach (string name in new[] { "SIGINT", "SIGTERM" })
            {
                try
                {
                    WaitHandle signal = (WaitHandle)Activator.CreateInstance(signalType, Enum.Parse(signumType, name));
                    Thread watcher = new Thread(() =>
                    {
                        signal.WaitOne();
                        Log.InfoFormat("{0}: the service stops.", name);
                        stop.Set();
                    });
                    watcher.IsBackground = true;
                    watcher.Start();
                }
                catch (Exception exc)
                {
                    Log.Debug(name + " is not watched: " + exc.Message);
                }
            }
        }
    }
}
