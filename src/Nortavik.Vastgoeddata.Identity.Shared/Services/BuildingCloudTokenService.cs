/*
 * Gets BuildingCloud tokens per customer by exchanging a Vastgoeddata access token at the identity
 * server, and caches them in the shared TokenCacheService. Both public methods first try the cache
 * without locking. On a miss they enter one semaphore shared by the whole instance, check the
 * cache again, request a token and store it. The admin path first gets the service's own
 * Vastgoeddata token. It then uses the role and klantId claims of that token to decide whether it
 * may ask for another customer. Null results are not cached, so a failed lookup is retried on the
 * next call.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Nortavik.Vastgoeddata.Identity.Shared.Clients.Interfaces;
using Nortavik.Vastgoeddata.Identity.Shared.Models;
using Microsoft.Extensions.Logging;

namespace Nortavik.Vastgoeddata.Identity.Shared.Services
{
    public class BuildingCloudTokenService : IDisposable
    {
        private readonly ILogger<BuildingCloudTokenService> _logger;
        private readonly TokenCacheService _tokenCacheService;
        private readonly VastgoeddataTokenService _vastgoeddataTokenService;
        private readonly IIdentityServerClientFactory _identityServerClientFactory;
        /// <summary>
        /// One permit for the whole instance, so all cache misses from both methods are fetched one
        /// at a time, whatever their klantId.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Different prefixes keep the two paths apart. For klantId 7 the keys are "BC_7" and
        /// "BC_VDadmin_7", so a token from one method is never returned by the other.
        /// </summary>
        private const string CacheKeyPrefix = "BC_";
        private const string CacheKeyPrefixVDadmin = "BC_VDadmin_";

        public BuildingCloudTokenService(
            ILogger<BuildingCloudTokenService> logger,
            TokenCacheService tokenCacheService,
            VastgoeddataTokenService vastgoeddataTokenService,
            IIdentityServerClientFactory identityServerClientFactory)
        {
            _logger = logger;
            _tokenCacheService = tokenCacheService;
            _vastgoeddataTokenService = vastgoeddataTokenService;
            _identityServerClientFactory = identityServerClientFactory;
        }

        /// <summary>
        /// Returns null when the service's Vastgoeddata token is neither an admin token nor issued
        /// for this klantId.
        /// </summary>
        public async Task<IdentityServerToken> GetIdentityServerTokenUsingGardavikAdminPermissions(int klantId)
        {
            var tokenCacheKey = CacheKeyPrefixVDadmin + klantId;

            // Try token out of cache
            if (_tokenCacheService.TryGetIdentityServerToken(tokenCacheKey, out var identityServerToken))
            {
                return identityServerToken;
            }

            // Wait until semaphore is released
            var entered = await _semaphore.WaitAsync(TimeSpan.FromMinutes(1));
            if (!entered)
            {
                // Thrown before the try block, so no permit is released that was never taken.
                throw new TimeoutException();
            }

            try
            {
                // New call to cache, because there is a possibility that token is added to cache 
                // while waiting on the semaphore, e.g. when using Task.WhenAll for executing parallel calls.
                if (_tokenCacheService.TryGetIdentityServerToken(tokenCacheKey, out identityServerToken))
                {
                    // Returning inside try still runs finally, which releases the permit.
                    return identityServerToken;
                }

                // ConfigureAwait(false) lets the continuation run without the caller's
                // synchronization context.
                var vastgoeddataTokenResult = await _vastgoeddataTokenService.GetIdentityServerToken().ConfigureAwait(false);
                // Fills vastgoeddataTokenKlantId from the token's klantId claim, which is then
                // used to choose the request form below.
                if (!CanGetTokenForKlantId(klantId, vastgoeddataTokenResult, out int vastgoeddataTokenKlantId))
                {
                    _logger.LogError("Het vastgoeddata token is geen 'Gardavik Admin' token, en kan derhalve geen tokens voor andere klanten aanvragen.");
                    // Nothing is cached here, so each later call repeats the token fetch and this
                    // check.
                    return null;
                }

                var identityServerClient = _identityServerClientFactory.GetIdentityServerClient();

                // Example: a token for customer 12 asking for 12 sends only the access token. An
                // admin token for 12 asking for 15 also sends "15" as the selected customer.
                if (vastgoeddataTokenKlantId == klantId)
                {
                    // Normal request with token permissions and no selectedKlantId
                    identityServerToken = await identityServerClient.RequestBuildingCloudIdentityServerToken(vastgoeddataTokenResult.AccessToken).ConfigureAwait(false);
                }
                else
                {
                    identityServerToken = await identityServerClient.RequestBuildingCloudIdentityServerToken(vastgoeddataTokenResult.AccessToken, klantId.ToString()).ConfigureAwait(false);
                }

                // A null token is ignored by the cache, so a failed request leaves no entry.
                _tokenCacheService.AddIdentityServerToken(tokenCacheKey, identityServerToken);
            }
            finally
            {
                // Released on every path out of the try block, including early returns and
                // exceptions from the client.
                _semaphore.Release();
            }

            return identityServerToken;
        }

        /// <summary>
        /// The customer is taken from the token itself, so the cache entry is keyed by the token's
        /// klantId claim and not by the token string.
        /// </summary>
        public async Task<IdentityServerToken> GetIdentityServerToken(string vastgoeddataAccessToken)
        {
            // A token without a klantId claim maps to 0. All such tokens then share the cache key
            // "BC_0".
            var klantId = GetKlantIdFromToken(vastgoeddataAccessToken);

            var tokenCacheKey = CacheKeyPrefix + klantId;

            // Try token out of cache
            if (_tokenCacheService.TryGetIdentityServerToken(tokenCacheKey, out var identityServerToken))
            {
                return identityServerToken;
            }

            // Wait until semaphore is released
            var entered = await _semaphore.WaitAsync(TimeSpan.FromMinutes(1));
            if (!entered)
            {
                throw new TimeoutException();
            }

            try
            {
                // New call to cache, because there is a possibility that token is added to cache 
                // while waiting on the semaphore, e.g. when using Task.WhenAll for executing parallel calls.
                if (_tokenCacheService.TryGetIdentityServerToken(tokenCacheKey, out identityServerToken))
                {
                    return identityServerToken;
                }

                var identityServerClient = _identityServerClientFactory.GetIdentityServerClient();

                // Sends the caller's token unchanged, without a selected customer id.
                identityServerToken = await identityServerClient.RequestBuildingCloudIdentityServerToken(vastgoeddataAccessToken).ConfigureAwait(false);

                _tokenCacheService.AddIdentityServerToken(tokenCacheKey, identityServerToken);
            }
            finally
            {
                _semaphore.Release();
            }

            return identityServerToken;
        }

        /// <summary>
        /// Also returns the token's own klantId through tokenKlantId, so the caller does not parse
        /// the token twice.
        /// </summary>
        private static bool CanGetTokenForKlantId(int klantId, IdentityServerToken vastgoeddataToken, out int tokenKlantId)
        {
            var jwtSecurityToken = new JwtSecurityToken(vastgoeddataToken.AccessToken);

            // Requires a role claim whose value equals Roles.GardavikAdmin exactly; a different
            // case or an extra space does not match.
            var gardavikAdminClaim = jwtSecurityToken.Claims.FirstOrDefault(x => x.Type == Claims.Role && x.Value == Roles.GardavikAdmin);
            var isGardavikMedewerker = gardavikAdminClaim != null;

            tokenKlantId = GetKlantIdFromToken(vastgoeddataToken.AccessToken);

            // Example: a token for 12 without the admin role passes for 12 and fails for 15; with
            // the admin role it passes for any klantId.
            return isGardavikMedewerker || tokenKlantId == klantId;
        }

        private static int GetKlantIdFromToken(string vastgoeddataAccessToken)
        {
            var jwtSecurityToken = new JwtSecurityToken(vastgoeddataAccessToken);
            // Takes the first klantId claim if there are several.
            var klantIdClaim = jwtSecurityToken.Claims.FirstOrDefault(x => x.Type == Claims.KlantId);

            // A missing claim gives "0" and so 0; a value that is not an integer makes
            // Convert.ToInt32 throw a FormatException.
            return Convert.ToInt32(klantIdClaim?.Value ?? "0");
        }

        /// <summary>
        /// Resets the underlying resources
        /// </summary>
        public void Dispose()
        {
            // After this, any call that reaches the semaphore throws ObjectDisposedException.
            _semaphore.Dispose();
        }
    }
}
