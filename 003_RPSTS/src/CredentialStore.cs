/*
 * Checks a user name and password against three fixed accounts. It also turns each account's URI
 * list into claims, split into permission and role claims by the type prefix each URI contains.
 * AuthenticateUser is the gate. The claim getters index ClaimsMap directly and throw
 * KeyNotFoundException for an unknown name, so they expect a name that has already been accepted.
 * Both maps are filled in the static constructor, and their private setters are not used anywhere
 * else.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using Microsoft.IdentityModel.Claims;
using System.Linq;
using System.Security;

namespace RPSTS
{
    /// <summary>
    /// Holds fixed in-memory users and their claim URIs, filled once by the static constructor.
    /// The users' passwords come from the app settings AdminPassword, UserPassword and GuestPassword.
    /// Both maps must have the same keys, because the claim lookups index ClaimsMap directly.
    /// </summary>
    internal static class CredentialStore
    {
        /// <summary>
        /// Maps a user name to its password from app settings. If a setting is absent, the stored
        /// value is null, and AuthenticateUser then throws NullReferenceException for that user
        /// rather than SecurityException.
        /// </summary>
        static Dictionary<string, string> Credentials { get; set; }
        /// <summary>
        /// Maps a user name to its claim URIs. The prefix a URI contains decides whether it becomes
        /// a permission claim or a role claim.
        /// </summary>
        static Dictionary<string, List<string>> ClaimsMap { get; set; }

        static CredentialStore()
        {
            Credentials = new Dictionary<string, string>();
            Credentials.Add("Admin", ConfigurationManager.AppSettings["AdminPassword"]);
            Credentials.Add("User", ConfigurationManager.AppSettings["UserPassword"]);
            Credentials.Add("Guest", ConfigurationManager.AppSettings["GuestPassword"]);

            ClaimsMap = new Dictionary<string, List<string>>();
            // Admin has four permission URIs and two role URIs, so GetClaimsForUser("Admin")
            // returns six claims.
            ClaimsMap.Add("Admin",
                new List<string>()
                        { 
                            "http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission/create",
                            "http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission/read",
                            "http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission/update",
                            "http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission/delete",
                            "http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/role/administrator",
                            "http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/role/user",
                        });
            ClaimsMap.Add("User",
                new List<string>()
                        { 
                            "http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission/create",
                            "http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission/read",
                            "http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission/update",
                            "http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/role/user",
                        });
            // Guest has one permission and one role, so it receives two claims in total.
            ClaimsMap.Add("Guest",
                new List<string>()
                        { 
                            "http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission/read",
                            "http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/role/guest",
                        });
        }

        public static void AuthenticateUser(string username, string password)
        {
            string userPassword;
            // The default dictionary comparer is case-sensitive, so "admin" is rejected as an
            // unknown user.
            if (!Credentials.TryGetValue(username, out userPassword))
            {
                throw new SecurityException("Access is denied. Username does not exist.");
            }

            // The comparison is ordinal and case-sensitive. A null password never equals a stored
            // non-null one, so it is rejected. Returning without an exception is the only sign of
            // success.
            if (!userPassword.Equals(password))
            {
                throw new SecurityException("Access is denied. Invalid password.");
            }
        }

        public static List<Claim> GetPermissionsForUser(string username)
        {
            // A URI is kept if it contains the permission prefix anywhere. Each claim gets the
            // prefix as its type and the whole URI as its value, so User yields three permission
            // claims.
            var claimSet = from item in ClaimsMap[username]
                           where item.Contains("http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission")
                           select new Claim("http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission", item);

            return claimSet.ToList();
        }

        public static List<Claim> GetRolesForUser(string username)
        {
            // Same filter with the role prefix; for example, User yields a single role claim.
            var claimSet = from item in ClaimsMap[username]
                           where item.Contains("http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/role")
                           select new Claim("http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/role", item);

            return claimSet.ToList();
        }

        public static List<Claim> GetClaimsForUser(string username)
        {
            // Produces the same claims as GetPermissionsForUser followed by GetRolesForUser:
            // permissions first, then roles, each in list order. Guest gives the read permission,
            // then the guest role.
            List<Claim> claims = new List<Claim>();

            var permissionSet = from item in ClaimsMap[username]
                                where item.Contains("http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission")
                                select new Claim("http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission", item);

            claims.AddRange(permissionSet);

            var roleSet = from item in ClaimsMap[username]
                          where item.Contains("http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/role")
                          select new Claim("http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/role", item);

            claims.AddRange(roleSet);

            return claims;
        }
    }
}
