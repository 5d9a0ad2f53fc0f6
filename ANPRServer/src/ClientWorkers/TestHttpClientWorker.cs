using System;
using System.IO;
using System.Net;
using System.Collections.Generic;

namespace ANPRServer.ClientWorkers
{
    /// <summary>
    /// Dump incoming ANPR http data.
    /// 
    /// Can be used to test authentication mechanism without an actual ANPR camera
    /// (e.g. CURL on the command prompt, or IIS ARR to forward HTTP calls)
    /// </summary>
    public class TestHttpClientWorker : BaseHttpClientWorker
    {
        private readonly string BASE_PATH;

        public TestHttpClientWorker(HttpListenerContext context, IWorkerCommon common) : base(context, common)
        {
            // Fixed folder at the root of drive C, independent of the working directory.
            BASE_PATH = Path.Combine("C:" + Path.DirectorySeparatorChar, "LorvaVik", "ANPRServer");
        }

        protected override void HandleRequest()
        {
            if (!Directory.Exists(BASE_PATH))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(BASE_PATH);
            }

            // request file
            string fileName = string.Format("Test_{0}.bin", DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fffffff"));
            string fullPath = Path.Combine(BASE_PATH, fileName);
            m_logger.DebugFormat("Writing data to '{0}'", fullPath);

            // header data
            List<String> lines = new List<String>();
            lines.Add(string.Format("Method: {0}", m_context.Request.HttpMethod));
            if (m_context.Request.Headers != null)
            {
                lines.Add("Headers:");

                int i = 0;
                foreach (string key in m_context.Request.Headers)
                {
                    lines.Add(string.Format("  #{0}: {1}={2}", i++, key, m_context.Request.Headers[key]));
                }
            }
            lines.Add("Body (if any):");
            // Header text is written first, replacing any file of that name. The raw body is then
            // appended unchanged, so the file may end in binary data.
            File.WriteAllLines(fullPath, lines);

            // append body
            using (FileStream file = new FileStream(fullPath, FileMode.Append))
            {
                m_context.Request.InputStream.CopyTo(file);
            }
        }
    }
}
