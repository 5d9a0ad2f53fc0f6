// Stand-in for the maker's framework helper that finds a server certificate: from a certificate file, or from the
// certificate stores by thumbprint or by friendly name. Null when it is not found.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace B
{
    public static class CertificateLoader
    {
        /// <summary>A certificate file (with its password), else the stored certificate of that thumbprint.</summary>
        public static X509Certificate2 A(string fileOrThumbprint, string password)
        {
            if (string.IsNullOrEmpty(fileOrThumbprint))
                return null;
            if (File.Exists(fileOrThumbprint))
                return new X509Certificate2(fileOrThumbprint, password, X509KeyStorageFlags.Exportable);
            return Find(c => string.Equals(c.Thumbprint, fileOrThumbprint.Replace(" ", ""), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The stored certificate of that friendly name (or subject name).</summary>
        public static X509Certificate2 A(string friendlyName)
        {
            if (string.IsNullOrEmpty(friendlyName))
                return null;
            return Find(c => c.FriendlyName == friendlyName || c.GetNameInfo(X509NameType.SimpleName, false) == friendlyName);
        }

        private static X509Certificate2 Find(Func<X509Certificate2, bool> match)
        {
            foreach (StoreLocation location in new[] { StoreLocation.LocalMachine, StoreLocation.CurrentUser })
            {
                X509Store store = new X509Store(StoreName.My, location);
                try
                {
                    store.Open(OpenFlags.ReadOnly);
                    foreach (X509Certificate2 certificate in store.Certificates)
                    {
                        if (certificate.HasPrivateKey && match(certificate))
                            return certificate;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    store.Close();
                }
            }
            return null;
        }
    }
}
