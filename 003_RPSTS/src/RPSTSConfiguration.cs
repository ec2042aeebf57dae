/*
 * Configures the token service named RPSTS. It sets the signing certificate from the LocalMachine
 * My store, uses RPSTS as the service type, and adds CustomUserNameSecurityTokenHandler for
 * user-name tokens.
 */
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Microsoft.IdentityModel.Configuration;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.Tokens;
using Microsoft.IdentityModel.SecurityTokenService;
using Microsoft.IdentityModel.Claims;

namespace RPSTS
{
    public class RPSTSConfiguration : SecurityTokenServiceConfiguration
    {
        public RPSTSConfiguration()
            : base("RPSTS")
        {
            // The lookup runs inside the constructor, so a missing or duplicated certificate makes
            // building the configuration throw ApplicationException.
            this.SigningCredentials =
                new X509SigningCredentials(
                CertificateUtil.GetCertificate(
                    StoreName.My,
                    StoreLocation.LocalMachine,
                    "CN=sts.example"));
            this.SecurityTokenService =
                typeof(RPSTS);
            this.SecurityTokenHandlers.Add(new CustomUserNameSecurityTokenHandler());
        }
    }
}
