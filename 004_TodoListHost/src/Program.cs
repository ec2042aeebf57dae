using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using ServiceConfiguration = Microsoft.IdentityModel.Configuration.ServiceConfiguration;
using RPSTS;
namespace TodoListHost
{
    class Program
    {
        static void Main(string[] args)
        {
            // The endpoint comes from the app's service configuration. Each request must carry a token
            // that RPSTS issued, and CustomClaimsAuthorizationManager decides on its permissions.
            using (ServiceHost host = new ServiceHost(typeof(TodoListService)))
            {
                ServiceConfiguration configuration = new ServiceConfiguration();
                configuration.ServiceCertificate = CertificateUtil.GetCertificate(StoreName.My, StoreLocation.LocalMachine, "CN=rp.example");
                configuration.IssuerCertificate = CertificateUtil.GetCertificate(StoreName.TrustedPeople, StoreLocation.LocalMachine, "CN=sts.example");
                configuration.RoleClaimType = "http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission";
                configuration.ClaimsAuthorizationManager = new CustomClaimsAuthorizationManager();
                // Must come before Open, because the behaviour adds its message inspector only
                // when the host builds its dispatchers during Open.
                configuration.ConfigureServiceHost(host);
                host.Open();

                // The tests start this program and wait for a first line ending in "now
                // running..." before they call it.
                Console.WriteLine("TodoListService host now running...");
                Console.ReadLine();
            }
        }
    }
}
