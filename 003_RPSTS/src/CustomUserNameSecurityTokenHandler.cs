/*
 * Validates user-name tokens through CredentialStore. When the password matches, it returns one
 * identity that holds only a Name claim carrying the user name. RPSTS later reads that name to
 * look up the user's roles and permissions.
 */
using System;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens;
using Microsoft.IdentityModel.Claims;
using System.Security;

namespace RPSTS
{
    public class CustomUserNameSecurityTokenHandler : Microsoft.IdentityModel.Tokens.UserNameSecurityTokenHandler
    {
        public CustomUserNameSecurityTokenHandler()
        {            
        }

        public override bool CanValidateToken
        {
            get
            {
                // Reports that this handler can validate, so ValidateToken below is used for
                // incoming user-name tokens.
                return true;
            }
        }

        public override ClaimsIdentityCollection ValidateToken(System.IdentityModel.Tokens.SecurityToken token)
        {
            var userNameSecurityToken = token as UserNameSecurityToken;
            // Any other token type fails here. A null token instead ends in NullReferenceException
            // from token.GetType().
            if (userNameSecurityToken == null)
                throw new SecurityException(String.Format("Invalid token provided: {0}. Expecting UserNameSecurityToken.", token.GetType()));

            //Authenticate the caller
            CredentialStore.AuthenticateUser(userNameSecurityToken.UserName, userNameSecurityToken.Password);

            ClaimsIdentityCollection collection = new ClaimsIdentityCollection();
            ClaimsIdentity identity = new ClaimsIdentity("CustomUserNameSecurityTokenHandler");
            // This Name claim becomes principal.Identity.Name, which RPSTS.GetOutputClaimsIdentity
            // passes to CredentialStore.GetClaimsForUser.
            identity.Claims.Add(
                new Claim(System.IdentityModel.Claims.ClaimTypes.Name, userNameSecurityToken.UserName));

            collection.Add(identity);

            return collection;
        }
    }
}
