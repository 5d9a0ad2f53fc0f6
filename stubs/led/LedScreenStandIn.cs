// Stands in for a parking's LED screen: an HTTP endpoint on 127.0.0.1 that logs each request it gets
// (time, method, path, user, body) and answers 200. The service's LedScreenClient posts the parking's
// counters to it as JSON ([{"id":..,"name":..,"max":..,"current":..}]).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace LedScreen
{
    public class LedScreenStandIn
    {
        private readonly HttpListener m_listener = new HttpListener();
        private Thread m_thread;

        /// <summary>Called with each logged request line.</summary>
        public event Action<string> RequestLogged;

        public int Port { get; private set; }

        public LedScreenStandIn(int port)
        {
            Port = port;
            m_listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public void Start()
        {
            m_listener.Start();
            m_thread = new Thread(Serve) { IsBackground = true };
            m_thread.Start();
        }

        public void Stop()
        {
            m_listener.Close();
        }

        private void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string body;
                using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                string user = string.Empty;
                string auth = ctx.Request.Headers["Authorization"];
                if (auth != null && auth.StartsWith("Basic "))
                {
                    string pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6)));
                    user = pair.Split(':')[0];
                }
                ctx.Response.StatusCode = 200;
                ctx.Response.Close();
                RequestLogged?.Invoke(string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2} user '{3}' {4}",
                    DateTime.Now, ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, user, body));
            }
        }
    }
}
