// Stand-in for the identity framework Microsoft.IdentityModel 3.5, which no registry serves.
using System.IdentityModel.Tokens;
using Microsoft.IdentityModel.Claims;

namespace Microsoft.IdentityModel.Tokens
{
    public abstract class UserNameSecurityTokenHandler
    {
        public abstract bool CanValidateToken { get; }

        public abstract ClaimsIdentityCollection ValidateToken(SecurityToken token);
    }
}
