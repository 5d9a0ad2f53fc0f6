// Stand-in for the maker's service framework: the Windows service host of a service; the service manager's
// start and stop drive the logic registered in the current C.ServerContext.
namespace b
{
    public class ServiceBase<TContext> : System.ServiceProcess.ServiceBase where TContext : C.ServerContext
    {
        public ServiceBase()
        {
            ServiceName = C.ServerContext.Current?.ServiceName;
        }

        protected override void OnStart(string[] args)
        {
            C.ServerContext.Current.Logic.Start(C.ServerContext.Current.DataFolder);
        }

        protected override void OnStop()
        {
            C.ServerContext.Current.Logic.Stop();
        }
    }
}
