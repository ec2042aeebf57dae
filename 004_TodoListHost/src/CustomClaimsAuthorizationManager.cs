/*
 * Decides whether a caller may invoke an operation on one fixed service address. The resource must
 * carry a Name claim equal to that address, and the action's Name claim must match one of four
 * operation identifiers: get, create, delete or update. Access is granted only if the principal is
 * in the permission role paired with that operation. Anything else is denied.
 */
using System;
using System.Linq;
using Microsoft.IdentityModel.Claims;
using ClaimTypes = System.IdentityModel.Claims.ClaimTypes;
using System.Security.Principal;

namespace TodoListHost
{
    public class CustomClaimsAuthorizationManager : ClaimsAuthorizationManager
    {
        public override bool CheckAccess(AuthorizationContext context)
        {
            // The comparison is exact and case-sensitive, so a different case or a trailing slash
            // fails. One matching claim among several is enough.
            if (context.Resource.Where(x => 
                    x.ClaimType == ClaimTypes.Name &&
                    // wildcard not used
                    x.Value == "http://localhost:8000/TodoListService"
                ).Count() > 0)
            {
                // The branches are checked in order get, create, delete, update. An action
                // carrying several Name claims is decided by the first one that matches.
                if (context.Action.Where(x => x.ClaimType == ClaimTypes.Name &&
                        x.Value == "http://claimsbasedwpf.codeplex.com/samples/2009/06/ITodoListService/GetItems").Count() > 0)
                {
                    // The role string is passed as is to IsInRole, with no claim lookup here.
                    return context.Principal.IsInRole("http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission/read");
                }
                else if (context.Action.Where(x => x.ClaimType == ClaimTypes.Name &&
                            x.Value == "http://claimsbasedwpf.codeplex.com/samples/2009/06/ITodoListService/CreateItem").Count() > 0)
                {
                    return context.Principal.IsInRole("http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission/create");
                }
                else if (context.Action.Where(x => x.ClaimType == ClaimTypes.Name &&
                            x.Value == "http://claimsbasedwpf.codeplex.com/samples/2009/06/ITodoListService/DeleteItem").Count() > 0)
                {
                    return context.Principal.IsInRole("http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission/delete");
                }
                else if (context.Action.Where(x => x.ClaimType == ClaimTypes.Name &&
                            x.Value == "http://claimsbasedwpf.codeplex.com/samples/2009/06/ITodoListService/UpdateItem").Count() > 0)
                {
                    return context.Principal.IsInRole("http://claimsbasedwpf.codeplex.com/samples/2009/06/claims/permission/update");
                }
            }
            // Default deny covers a wrong resource and an operation with no matching branch.
            return false;
        }
    }
}
