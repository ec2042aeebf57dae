/*
 * Finds exactly one certificate in a Windows certificate store by subject name, ignoring case, and
 * returns a copy of it. No match, or a second match, raises ApplicationException. The store is
 * opened read-only and is closed in the finally block on every path, including the throwing ones.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace RPSTS
{
    public class CertificateUtil
    {
        /// <summary>
        /// Gets an X509Certificate2 from the given store, location and subject name
        /// </summary>
        /// <param name="name">One of the StoreName values</param>
        /// <param name="location">One of the StoreLocation values</param>
        /// <param name="subjectName">Certificate subject name</param>        
        public static X509Certificate2 GetCertificate(StoreName name, StoreLocation location, string subjectName)
        {
            X509Store store = new X509Store(name, location);
            // Declared outside the try so the finally block can reset the enumerated certificates;
            // it stays null if reading store.Certificates throws.
            X509Certificate2Collection certCollection = null;
            store.Open(OpenFlags.ReadOnly);
            try
            {
                X509Certificate2 certificate = null;
                certCollection = store.Certificates;
                for (int index = 0; index < certCollection.Count; index++)
                {
                    X509Certificate2 cert = certCollection[index];
                    // Case is ignored on both sides, so a stored subject of CN=Foo matches a
                    // requested cn=foo. A null subjectName throws here.
                    if (cert.SubjectName.Name.ToLower() == subjectName.ToLower())
                    {
                        if (certificate != null)
                            throw new ApplicationException(string.Format("There is more than one certificate found for subject Name {0}", subjectName));
                        else
                            certificate = new X509Certificate2(cert);
                    }
                }
                if (certificate == null)
                {
                    throw new ApplicationException(string.Format("No certificate was found for subject Name {0}", subjectName));
                }
                return certificate;
            }
            finally
            {
                if (certCollection != null)
                {
                    for (int index = 0; index < certCollection.Count; index++)
                    {
                        X509Certificate2 cert = certCollection[index];
                        cert.Reset();
                    }
                }
                store.Close();
            }
        }

    }
}
