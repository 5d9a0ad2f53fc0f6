namespace Client
{
    /// <summary>
    /// Hosts the service on the C.ServerContext context supplied by the b.ServiceBase base class.
    /// </summary>
    public class ServiceConfiguration : b.ServiceBase<C.ServerContext>
    {
        #region Constructor


        public ServiceConfiguration()
        {
        }
        #endregion
    }
}
