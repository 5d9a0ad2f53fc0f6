/*
 * Contract through which client workers publish parsed plate reads, check request authentication
 * and query debug mode.
 */
using System.Net;
using ANPRServer.DOAs;

namespace ANPRServer.ClientWorkers
{
    public delegate void OnNewANPRDataType(ANPRData data);

    public interface IWorkerCommon
    {
        void PublishNewANPRData(ANPRData data);
        void CheckAuthentication(HttpListenerContext context);
        bool IsDebug();
    }
}
