/*
 * Keeps a list of LED screen entries and sends it as a JSON body with ExecutePost to one
 * configured URL, from a background thread started in the constructor. Callers hand new lists to
 * UpdateEntries, which copies and sorts them and raises a flag only when the content differs. The
 * worker checks that flag every 500 ms, and also resends the unchanged list once the alive
 * interval has passed. The list is shared under a lock on itself. Dispose sets a stop flag and
 * waits for the worker to finish.
 */
using App.Keys;
using LorvaTro.DAO;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace App.Configuration
{
    public class LedScreenClient : IDisposable
    {
        private static readonly log4net.ILog Log;
        /// <summary>
        /// Shared between UpdateEntries and the worker; it is refilled in place under lock
        /// (m_entries) rather than reassigned, so the lock object stays the same.
        /// </summary>
        private List<LedScreenDataEntryType> m_entries;
        /// <summary>
        /// Set by UpdateEntries and cleared by the worker before it posts, so an update arriving
        /// during a post sets it again and causes one more post.
        /// </summary>
        private volatile bool m_entriesChanged;
        private volatile bool m_stopRequested;
        private int m_aliveIntervalSec;
        private RestClient m_restClient;
        private string m_url;
        private Thread m_workerThread;

        public LedScreenClient(LedScreenConfigType config, int timeoutMs = -1)
        {
            m_entries = new List<LedScreenDataEntryType>();
            RestClientOptions restClientOptions = new RestClientOptions();
            if (config.AllowSelfSignedCert)
            {
                // Accepts a certificate with no errors. It also accepts one whose only errors are
                // chain errors, with or without a host name mismatch, when the chain has exactly
                // one element and every chain status is UntrustedRoot, as with a single
                // self-signed certificate.
                restClientOptions.RemoteCertificateValidationCallback = (object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors) =>
                    errors == System.Net.Security.SslPolicyErrors.None
                    || ((errors & ~System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) == System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors
                        && chain != null
                        && chain.ChainElements.Count == 1
                        && chain.ChainStatus.All(s => s.Status == System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.UntrustedRoot));
            }
            // A negative timeoutMs, such as the default -1, leaves the RestSharp default timeout
            // in place; 0 or more sets it.
            if (timeoutMs >= 0)
            {
                restClientOptions.Timeout = TimeSpan.FromMilliseconds(timeoutMs);
            }
            // Basic authentication is added only when a user name is set.
            if (!string.IsNullOrEmpty(config.UserName))
            {
                restClientOptions.Authenticator = new RestSharp.Authenticators.HttpBasicAuthenticator(config.UserName, config.Password);
            }
            m_restClient = new RestClient(restClientOptions);
            m_url = config.URL;
            m_aliveIntervalSec = config.AliveInterval;
            // The worker starts here, before any UpdateEntries call, so with the list still empty
            // it posts an empty array once the alive interval has passed.
            m_workerThread = new Thread(new ThreadStart(RunLoop));
            m_workerThread.Start();
            Log.DebugFormat(" --LEDScreenHandling->Constr, epURL {0}", config.URL);
        }

        /// <summary>
        /// Copies only the four data fields of each entry, so later changes to the caller's objects
        /// do not leak in; a null list counts as empty. Sorting by name makes the check independent
        /// of order: passing [B, A] after [A, B] with equal values finds no change and posts
        /// nothing.
        /// </summary>
        public void UpdateEntries(List<LedScreenDataEntryType> entries)
        {
            List<LedScreenDataEntryType> newEntries = new List<LedScreenDataEntryType>();
            if (entries != null)
            {
                foreach (LedScreenDataEntryType source in entries)
                {
                    newEntries.Add(new LedScreenDataEntryType
                    {
                        name = source.name,
                        current = source.current,
                        max = source.max,
                        id = source.id
                    });
                }
            }
            newEntries = newEntries.OrderBy((LedScreenDataEntryType entry) => entry.name).ToList();
            bool changed = false;
            // A length difference is enough; otherwise entries are compared pair by pair with
            // Equals, which checks id, name, max and current.
            if (newEntries.Count != m_entries.Count)
            {
                changed = true;
            }
            else
            {
                for (int i = 0; i < newEntries.Count; i++)
                {
                    LedScreenDataEntryType oldEntry = m_entries[i];
                    LedScreenDataEntryType newEntry = newEntries[i];
                    if (!oldEntry.Equals(newEntry))
                    {
                        changed = true;
                        break;
                    }
                }
            }
            if (changed)
            {
                lock (m_entries)
                {
                    m_entries.Clear();
                    m_entries.AddRange(newEntries);
                }
                m_entriesChanged = true;
            }
        }

        /// <summary>
        /// Blocks until the worker sees the stop flag, which can take up to the 500 ms sleep plus
        /// any post in progress.
        /// </summary>
        public void Dispose()
        {
            m_stopRequested = true;
            if (m_workerThread != null)
            {
                Log.Debug(" --LEDScreenHandling->Dispose. About to Join thread.");
                m_workerThread.Join();
            }
        }

        /// <summary>
        /// t holds the time of the last post and starts at thread start, so the first alive post
        /// comes after one interval. Example with AliveInterval 30: with no changes, a post goes
        /// out once more than 30 s have passed, checked every 500 ms. Any exception leaves the
        /// loop, and the thread ends after logging it.
        /// </summary>
        private void RunLoop()
        {
            DateTime t = DateTime.UtcNow;
            try
            {
                while (!m_stopRequested)
                {
                    if (m_entriesChanged)
                    {
                        m_entriesChanged = false;
                        PostEntries();
                        t = DateTime.UtcNow;
                    }
                    else if ((DateTime.UtcNow - t).TotalSeconds > m_aliveIntervalSec)
                    {
                        PostEntries();
                        t = DateTime.UtcNow;
                    }
                    Thread.Sleep(500);
                }
            }
            catch (Exception ex)
            {
                Log.WarnFormat(" --LEDScreenHandling->Thread failure {0}", ex.Message);
            }
            finally
            {
                Log.Debug(" --LEDScreenHandling->Thread finished.");
            }
        }

        /// <summary>
        /// The list is attached to the request under the lock. A failed or non-success response is
        /// only logged; the next attempt comes on the next change or interval.
        /// </summary>
        private void PostEntries()
        {
            RestRequest restRequest = new RestRequest(m_url, Method.Get);
            lock (m_entries)
            {
                restRequest.AddJsonBody(m_entries);
            }
            RestResponse response = m_restClient.ExecutePost(restRequest);
            if (response.ErrorException != null || !response.IsSuccessful)
            {
                Log.WarnFormat(" --LEDScreenHandling->AliveCheckThread -> An error has arisen when sending request to LED Display. content {0}; code {1}", response.Content, response.StatusCode);
            }
            else
            {
                Log.Debug(" --LEDScreenHandling->Post successfull. About to sleep for a few milliseconds.");
            }
        }

        /// <summary>
        /// Sets the logger from a string table entry before any instance is used.
        /// </summary>
        static LedScreenClient()
        {
            Log = log4net.LogManager.GetLogger(StringTable.GetEntry33());
        }
    }
}
