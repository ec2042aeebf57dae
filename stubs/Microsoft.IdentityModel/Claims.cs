// Stand-in for the identity framework Microsoft.IdentityModel 3.5, which no registry serves.
using System.Collections.Generic;
using System.Security.Principal;

namespace Microsoft.IdentityModel.Claims
{
    public class Claim
    {
        public Claim(string claimType, string value)
        {
            this.ClaimType = claimType;
            this.Value = value;
        }

        public string ClaimType { get; private set; }
        public string Value { get; private set; }
    }

    public interface IClaimsIdentity : IIdentity
    {
        List<Claim> Claims { get; }
        string RoleClaimType { get; }
    }

    public class ClaimsIdentity : IClaimsIdentity
    {
        List<Claim> claims = new List<Claim>();

        public ClaimsIdentity()
            : this(null)
        {
        }

        public ClaimsIdentity(string authenticationType)
        {
            this.AuthenticationType = authenticationType;
            this.RoleClaimType = System.Security.Claims.ClaimTypes.Role;
        }

        public List<Claim> Claims { get { return this.claims; } }
        public string RoleClaimType { get; set; }
        public string AuthenticationType { get; private set; }
        public bool IsAuthenticated { get { return this.AuthenticationType != null; } }

        public string Name
        {
            get
            {
                // The name claim type is fixed in this stub; WIF's ClaimsIdentity takes it from
                // its settable NameClaimType.
                Claim name = this.claims.Find(c => c.ClaimType == System.IdentityModel.Claims.ClaimTypes.Name);
                return name == null ? null : name.Value;
            }
        }
    }

    public class ClaimsIdentityCollection : List<IClaimsIdentity>
    {
    }

    public interface IClaimsPrincipal : IPrincipal
    {
    }

    /// <summary>
    /// A principal of the first identity; a role is a claim of that identity's role claim type.
    /// </summary>
    public class ClaimsPrincipal : IClaimsPrincipal
    {
        IClaimsIdentity identity;

        public ClaimsPrincipal(ClaimsIdentityCollection identities)
        {
            // Only the first identity is kept here; WIF's ClaimsPrincipal keeps all of them in
            // Identities and tests roles against each.
            this.identity = identities[0];
        }

        public IIdentity Identity { get { return this.identity; } }

        public bool IsInRole(string role)
        {
            return this.identity.Claims.Exists(c => c.ClaimType == this.identity.RoleClaimType && c.Value == role);
        }
    }

    public class AuthorizationContext
    {
        public AuthorizationContext(IClaimsPrincipal principal, string resource, string action)
        {
            this.Principal = principal;
            this.Resource = new List<Claim>() { new Claim(System.IdentityModel.Claims.ClaimTypes.Name, resource) };
            this.Action = new List<Claim>() { new Claim(System.IdentityModel.Claims.ClaimTypes.Name, action) };
        }

        public IClaimsPrincipal Principal { get; private set; }
        public List<Claim> Resource { get; private set; }
        public List<Claim> Action { get; private set; }
    }

    public abstract class ClaimsAuthorizationManager
    {
        public abstract bool CheckAccess(AuthorizationContext context);
    }
}
