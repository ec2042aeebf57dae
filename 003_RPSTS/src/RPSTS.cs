using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.SecurityTokenService;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.Configuration;
using System.Security.Cryptography.X509Certificates;

namespace RPSTS
{
    /// <summary>
    /// Issues tokens only for registered AppliesTo addresses. Each token is encrypted for the
    /// relying party and signed with the service certificate.
    /// </summary>
    public class RPSTS : SecurityTokenService
    {
        static Dictionary<string, string> _AppliesToMap;

        // Clients are registered with the STS by adding them to the _AppliesToMap dictionary
        // The key in the dictionary is the client AppliesTo URI and the value is the X509 certificate subject name
        // This STS outputs encrypted tokens and the corresponding client public key must be specified in one of the 
        // certificate stores in order for the STS to retreive the certificate for encrypting the output token. The 
        // client certificate store must contain the certificates with the specified subject names.        
        static RPSTS()
        {
            _AppliesToMap = new Dictionary<string, string>();
            // Keys are base addresses, and any path beneath them also matches (see
            // IsRegisteredAddress). Values name the relying party certificate subject.
            _AppliesToMap.Add("http://localhost:8000/TodoListService", "CN=rp.example");
            _AppliesToMap.Add("http://localhost:8001/ClientAuthorizationService", "CN=rp.example");
        }

        public RPSTS(SecurityTokenServiceConfiguration config)
            : base(config)
        {
        }

        /// <summary>
        /// This method returns the claims to be issued in the token.
        /// </summary>
        /// <param name="principal">The caller's principal.</param>
        /// <param name="request">The incoming RST, can be used to obtain addtional information.</param>
        /// <param name="scope">The scope information corresponding to this request.</param>
        /// <returns>The outgoing claimsIdentity to be included in the issued token.</returns>
        protected override IClaimsIdentity GetOutputClaimsIdentity(IClaimsPrincipal principal, RequestSecurityToken request, Scope scope)
        {
            IClaimsIdentity claimsIdentity = new ClaimsIdentity();

            // Claims are looked up by the name claim added in CustomUserNameSecurityTokenHandler.
            // A name missing from ClaimsMap throws.
            claimsIdentity.Claims.AddRange(
                CredentialStore.GetClaimsForUser(principal.Identity.Name));

            return claimsIdentity;
        }

        /// <summary>
        /// This method returns the scope information associated with the incoming request
        /// </summary>
        /// <param name="principal">The caller's principal.</param>
        /// <param name="request">The RST.</param>
        /// <returns>The scope information to be used for the token issuance.</returns>
        protected override Scope GetScope(IClaimsPrincipal principal, RequestSecurityToken request)
        {
            // Demand that this is a valid relying party for this STS and get its corresponding token encrypting X509 certificate
            // before the appliesTo's Uri is read: this is where the appliesTo is validated.
            X509EncryptingCredentials credentials = GetCredentialsForAppliesTo(request.AppliesTo);
            return new Scope(request.AppliesTo.Uri.AbsoluteUri, credentials)
                {
                    // Sign the issued token.
                    SigningCredentials = new X509SigningCredentials(
                    CertificateUtil.GetCertificate(
                        StoreName.My,
                        StoreLocation.LocalMachine,
                        "CN=sts.example"))
                };
        }

        /// <summary>
        /// Gets the encrypting credentials for given appliesTo.
        /// </summary>
        /// <param name="appliesTo">The applies to.</param>
        /// <returns></returns>
        /// <exception cref="InvalidRequestException">Thrown if appliesTo is either null or empty or the credentials cannot be
        /// returned.</exception>
        private X509EncryptingCredentials GetCredentialsForAppliesTo(EndpointAddress appliesTo)
        {
            // A missing AppliesTo or URI is reported as an invalid request rather than surfacing
            // as a null reference.
            if ((appliesTo == null) || (appliesTo.Uri == null) || (String.IsNullOrEmpty(appliesTo.Uri.AbsolutePath)))
            {
                throw new InvalidRequestException("AppliesTo must be supplied in the RST.");
            }

            // Check whether the specified relying party is valid
            var filteredMaps = from uri in _AppliesToMap.Keys
                               where IsRegisteredAddress(appliesTo.Uri, uri)
                               select uri;

            // Count() runs the query over all registered keys; a single match is enough. The
            // certificate is read from the store on every request.
            if (filteredMaps != null && filteredMaps.Count() > 0)
            {
                // Get the relying party certificate from LocalMachine\TrustedPeople store
                return new X509EncryptingCredentials(
                    CertificateUtil.GetCertificate(
                        StoreName.TrustedPeople,
                        StoreLocation.LocalMachine,
                        "CN=rp.example"));

            }
            else
                throw new InvalidRequestException(String.Format("Invalid relying party address: {0}", appliesTo.Uri.AbsoluteUri));
        }

        private static bool IsRegisteredAddress(Uri requested, string registered)
        {
            Uri registeredUri = new Uri(registered);
            // A relative requested URI is rejected before it is compared.
            if (!requested.IsAbsoluteUri ||
                Uri.Compare(requested, registeredUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return false;
            }

            string path = requested.AbsolutePath;
            // The trailing slash is trimmed so that "/svc/" and "/svc" define the same base path.
            string basePath = registeredUri.AbsolutePath.TrimEnd('/');
            return path.Equals(basePath, StringComparison.Ordinal) ||
                   path.StartsWith(basePath + "/", StringComparison.Ordinal);
        }
    }
}
