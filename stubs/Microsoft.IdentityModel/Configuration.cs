// Stand-in for the identity framework Microsoft.IdentityModel 3.5, which no registry serves.
using System;
using System.Collections.Generic;
using Microsoft.IdentityModel.SecurityTokenService;
using Microsoft.IdentityModel.Tokens;

namespace Microsoft.IdentityModel.Configuration
{
    public class SecurityTokenServiceConfiguration
    {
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
}
