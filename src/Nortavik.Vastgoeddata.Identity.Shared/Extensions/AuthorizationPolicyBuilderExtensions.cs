using System.Linq;
using Nortavik.Vastgoeddata.Identity.Shared.Models;
using Microsoft.AspNetCore.Authorization;

namespace Nortavik.Vastgoeddata.Identity.Shared.Extensions
{
    /// <summary>
    /// Extension methods on an <see cref="AuthorizationPolicyBuilder"/>.
    /// </summary>
    public static class AuthorizationPolicyBuilderExtensions
    {
        /// <summary>
        /// Policy is met if user has the permission claim for the given <paramref name="targetPermission"/>.
        /// Can use with bitwise messages, i.e. Permission.FotosBeheren |
        /// Permission.DataBewerken = Can access both if one of the claims is met
        /// </summary>
        /// <param name="policyBuilder"></param>
        /// <param name="targetPermission"></param>
        /// <returns></returns>
        public static AuthorizationPolicyBuilder AssertPermission(this AuthorizationPolicyBuilder policyBuilder, Permissions targetPermission)
        {
            // The claim value is parsed as an integer bitmask, and the policy passes if any bit
            // overlaps. For example, claim 3 (DataBewerken|FotosBeheren) against FotosBeheren (2)
            // gives 3 & 2 = 2, which passes. Permissions.Geen never matches. A permission claim
            // whose value is not an integer string makes int.Parse throw during evaluation.
            return policyBuilder.RequireAssertion(context => context.User
                .HasClaim(claim =>
                    claim.Type == Claims.Permission &&
                    (int.Parse(claim.Value) & (int) targetPermission) != 0));
        }

        /// <summary>
        /// Policy is met if user has the module claim for the given <paramref name="targetModule"/>
        /// </summary>
        /// <param name="policyBuilder"></param>
        /// <param name="targetModule"></param>
        /// <returns></returns>
        public static AuthorizationPolicyBuilder AssertModule(this AuthorizationPolicyBuilder policyBuilder, params string[] targetModule)
        {
            // One matching module claim is enough. Comparison is exact and case-sensitive. With no
            // target values the policy never passes.
            return policyBuilder.RequireAssertion(context => context.User
                .HasClaim(claim => claim.Type == Claims.Module && targetModule.Contains(claim.Value))
            );
        }

        /// <summary>
        /// Policy is met if user has the externe module claim for the given <paramref name="targetExternalModule"/>
        /// </summary>
        /// <param name="policyBuilder"></param>
        /// <param name="targetExternalModule"></param>
        /// <returns></returns>
        public static AuthorizationPolicyBuilder AssertExternalModule(this AuthorizationPolicyBuilder policyBuilder, params string[] targetExternalModule)
        {
            // Same any-of rule as AssertModule, but checked against the ExterneModule claim type.
            return policyBuilder.RequireAssertion(context => context.User
                .HasClaim(claim => claim.Type == Claims.ExterneModule && targetExternalModule.Contains(claim.Value))
            );
        }

        /// <summary>
        /// Policy is met if user has the role claim for the given <paramref name="targetRole"/>
        /// </summary>
        /// <param name="policyBuilder"></param>
        /// <param name="targetRole"></param>
        /// <returns></returns>
        public static AuthorizationPolicyBuilder AssertRole(this AuthorizationPolicyBuilder policyBuilder, params string[] targetRole)
        {
            // Only claims of type Claims.Role are checked; any one of the listed roles is enough.
            return policyBuilder.RequireAssertion(context => context.User
                .HasClaim(claim => claim.Type == Claims.Role && targetRole.Contains(claim.Value))
            );
        }
    }
}
