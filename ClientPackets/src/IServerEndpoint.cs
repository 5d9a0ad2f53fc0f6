namespace App.Contracts
{
    /// <summary>
    /// Where and how the websocket client reaches the web server's app endpoint.
    /// </summary>
    public interface IServerEndpoint
    {
        string getServerAddress();
        int getServerPort();
        bool useSecure();
        string getUsername();
        string getPassword();
        string getWebAppPath();
        string getSerialNumber();
        int getDebugMode();
        string getProxyId();
    }
}
