// Stand-in for the identity framework Microsoft.IdentityModel 3.5, which no registry serves.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.SecurityTokenService;
using Microsoft.IdentityModel.Tokens;

namespace Microsoft.IdentityModel.Configuration
{
    public class SecurityTokenServiceConfiguration
    {
        /// <summary>
        /// This list starts empty; WIF's configuration starts with default handlers, among them a
        /// user-name handler that checks Windows accounts.
        /// </summary>
        List<UserNameSecurityTokenHandler> securityTokenHandlers = new List<UserNameSecurityTokenHandler>();

        public SecurityTokenServiceConfiguration(string issuerName)
        {
            this.TokenIssuerName = issuerName;
        }

        public string TokenIssuerName { get; private set; }
        public X509SigningCredentials SigningCredentials { get; set; }
        public Type SecurityTokenService { get; set; }
        public List<UserNameSecurityTokenHandler> SecurityTokenHandlers { get { return this.securityTokenHandlers; } }
    }

    /// <summary>
    /// Guards a service. Each request carries an issued token in the header TokenHeaderName; the token is
    /// decrypted with ServiceCertificate, its signature checked with IssuerCertificate, and its claims become a
    /// principal whose roles are the claims of RoleClaimType. ClaimsAuthorizationManager then decides on the
    /// endpoint's address and the request's action.
    /// </summary>
    public class ServiceConfiguration : IServiceBehavior, IDispatchMessageInspector
    {
        public const string TokenHeaderName = "IssuedToken";
        public const string TokenHeaderNamespace = "urn:Microsoft.IdentityModel";

        public ClaimsAuthorizationManager ClaimsAuthorizationManager { get; set; }
        public X509Certificate2 ServiceCertificate { get; set; }
        public X509Certificate2 IssuerCertificate { get; set; }
        public string RoleClaimType { get; set; }

        public void ConfigureServiceHost(ServiceHostBase serviceHost)
        {
            serviceHost.Description.Behaviors.Add(this);
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
            {
                foreach (EndpointDispatcher endpoint in dispatcher.Endpoints)
                {
                    endpoint.DispatchRuntime.MessageInspectors.Add(this);
                }
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            bool allowed;
            try
            {
                // The token comes from a plain message header and is checked by hand here; WIF
                // takes issued tokens through the binding's WS-Security processing instead.
                ClaimsIdentity identity = this.ReadToken(request.Headers.GetHeader<string>(TokenHeaderName, TokenHeaderNamespace));
                allowed = this.ClaimsAuthorizationManager.CheckAccess(new AuthorizationContext(
                    new ClaimsPrincipal(new ClaimsIdentityCollection() { identity }),
                    OperationContext.Current.EndpointDispatcher.EndpointAddress.Uri.AbsoluteUri,
                    request.Headers.Action));
            }
            catch (Exception)
            {
                // A missing, unreadable or forged token is refused like a denied one.
                allowed = false;
            }
            if (!allowed)
                throw new FaultException("Access is denied.");
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
        }

        ClaimsIdentity ReadToken(string token)
        {
            XmlDocument document = new XmlDocument() { PreserveWhitespace = true };
            document.LoadXml(token);
            EncryptedData data = new EncryptedData();
            data.LoadXml(document.DocumentElement);
            EncryptedKey key = data.KeyInfo.OfType<KeyInfoEncryptedKey>().First().EncryptedKey;
            RijndaelManaged algorithm = new RijndaelManaged()
            {
                Key = EncryptedXml.DecryptKey(key.CipherData.CipherValue, (RSA)this.ServiceCertificate.PrivateKey, false)
            };
            EncryptedXml encryptedXml = new EncryptedXml(document);
            encryptedXml.ReplaceData(document.DocumentElement, encryptedXml.DecryptData(data, algorithm));

            SignedXml signedXml = new SignedXml(document);
            signedXml.LoadXml((XmlElement)document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0]);
            if (!signedXml.CheckSignature(this.IssuerCertificate, true))
                throw new SecurityException("The token's signature is not the issuer's.");

            ClaimsIdentity identity = new ClaimsIdentity(TokenHeaderName) { RoleClaimType = this.RoleClaimType };
            foreach (XmlElement claim in document.GetElementsByTagName("Claim"))
            {
                identity.Claims.Add(new Claim(claim.GetAttribute("Type"), claim.GetAttribute("Value")));
            }
            return identity;
        }
    }
}
