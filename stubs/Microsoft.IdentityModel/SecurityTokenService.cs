// Stand-in for the identity framework Microsoft.IdentityModel 3.5, which no registry serves.
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Configuration;
using Microsoft.IdentityModel.Protocols.WSTrust;

namespace Microsoft.IdentityModel.SecurityTokenService
{
    /// <summary>
    /// Issues a token of the output claims: a Token element that names the issuer and the scope's
    /// address, signed with the signing certificate and encrypted for the encrypting certificate.
    /// </summary>
    public abstract class SecurityTokenService
    {
        protected SecurityTokenService(SecurityTokenServiceConfiguration securityTokenServiceConfiguration)
        {
            this.SecurityTokenServiceConfiguration = securityTokenServiceConfiguration;
        }

        public SecurityTokenServiceConfiguration SecurityTokenServiceConfiguration { get; private set; }

        protected abstract Scope GetScope(IClaimsPrincipal principal, RequestSecurityToken request);

        protected abstract IClaimsIdentity GetOutputClaimsIdentity(IClaimsPrincipal principal, RequestSecurityToken request, Scope scope);

        /// <summary>
        /// Returns the token as an XML string; WIF's Issue returns a RequestSecurityTokenResponse
        /// holding a token, by default SAML, rather than this Token element.
        /// </summary>
        public string Issue(IClaimsPrincipal principal, RequestSecurityToken request)
        {
            Scope scope = this.GetScope(principal, request);
            IClaimsIdentity identity = this.GetOutputClaimsIdentity(principal, request, scope);

            XmlDocument document = new XmlDocument();
            XmlElement token = document.CreateElement("Token");
            token.SetAttribute("Issuer", this.SecurityTokenServiceConfiguration.TokenIssuerName);
            token.SetAttribute("AppliesTo", scope.AppliesToAddress);
            foreach (Claim claim in identity.Claims)
            {
                XmlElement element = document.CreateElement("Claim");
                element.SetAttribute("Type", claim.ClaimType);
                element.SetAttribute("Value", claim.Value);
                token.AppendChild(element);
            }
            document.AppendChild(token);

            X509Certificate2 signing = (scope.SigningCredentials ?? this.SecurityTokenServiceConfiguration.SigningCredentials).Certificate;
            SignedXml signedXml = new SignedXml(document) { SigningKey = signing.PrivateKey };
            Reference reference = new Reference("");
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);
            signedXml.KeyInfo.AddClause(new KeyInfoX509Data(signing));
            signedXml.ComputeSignature();
            token.AppendChild(document.ImportNode(signedXml.GetXml(), true));

            EncryptedData encrypted = new EncryptedXml().Encrypt(token, scope.EncryptingCredentials.Certificate);
            EncryptedXml.ReplaceElement(token, encrypted, false);
            return document.OuterXml;
        }
    }

    public class Scope
    {
        public Scope(string appliesToAddress, X509EncryptingCredentials encryptingCredentials)
        {
            this.AppliesToAddress = appliesToAddress;
            this.EncryptingCredentials = encryptingCredentials;
        }

        public string AppliesToAddress { get; private set; }
        public X509EncryptingCredentials EncryptingCredentials { get; private set; }
        public X509SigningCredentials SigningCredentials { get; set; }
    }

    public class X509SigningCredentials
    {
        public X509SigningCredentials(X509Certificate2 certificate)
        {
            this.Certificate = certificate;
        }

        public X509Certificate2 Certificate { get; private set; }
    }

    public class X509EncryptingCredentials
    {
        public X509EncryptingCredentials(X509Certificate2 certificate)
        {
            this.Certificate = certificate;
        }

        public X509Certificate2 Certificate { get; private set; }
    }

    public class InvalidRequestException : Exception
    {
        public InvalidRequestException(string message)
            : base(message)
        {
        }
    }
}
