/*
 * Gets and caches the service's own Vastgoeddata access token from the identity server, using the
 * configured client options. A cache hit returns at once. On a miss, the method takes the instance
 * semaphore and checks the cache again. It then validates the options, requests a token, computes
 * its absolute expiry and stores it under a fixed key. Configuration gaps and error responses are
 * logged and return null without caching, so the next call tries again. BuildingCloudTokenService
 * uses this token as input for its own requests.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nortavik.Vastgoeddata.Identity.Shared.Clients.Interfaces;
using Nortavik.Vastgoeddata.Identity.Shared.Configuration.Options;
using Nortavik.Vastgoeddata.Identity.Shared.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Nortavik.Vastgoeddata.Identity.Shared.Services
{
    public class VastgoeddataTokenService : IDisposable
    {
        private readonly ILogger<VastgoeddataTokenService> _logger;
        private readonly TokenCacheService _tokenCacheService;
        private readonly IdentityServerOptions _identityServerOptions;
        private readonly IIdentityServerClientFactory _identityServerClientFactory;
        /// <summary>
        /// Single permit, so only one token request per instance is in flight; other callers wait
        /// and then find the result in the cache.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private const string _cacheKeyPrefix = "VD_";
        /// <summary>
        /// The public method always uses this key, so the cache key is always
        /// "VD_VastgoeddataGardavikAdmin" and all callers share one token.
        /// </summary>
        private const string _vastgoeddataGardavikAdmin = "VastgoeddataGardavikAdmin";
        private const string _defaultErrorMessage = "Fout opgetreden bij het ophalen van een Vastgoeddata token bij de IdentityServer.";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="tokenCacheService"></param>
        /// <param name="identityServerOptions"></param>
        /// <param name="identityServerClientFactory"></param>
        public VastgoeddataTokenService(
            ILogger<VastgoeddataTokenService> logger,
            TokenCacheService tokenCacheService,
            IOptionsMonitor<IdentityServerOptions> identityServerOptions,
            IIdentityServerClientFactory identityServerClientFactory)
        {
            _logger = logger;
            _tokenCacheService = tokenCacheService;
            // CurrentValue is read once here; later calls use this stored object. A null monitor
            // leaves it null, and then the option check below is skipped.
            _identityServerOptions = identityServerOptions?.CurrentValue;
            _identityServerClientFactory = identityServerClientFactory;
        }

        /// <summary>
        /// Request a Vastgoeddata JWT token for the account that is configured in the IdentityServer options in appsettings
        /// </summary>
        /// <returns></returns>
        public Task<IdentityServerToken> GetIdentityServerToken()
        {
            // Returns the cached token while it is more than five minutes from expiry; otherwise
            // it requests a new one.
            return GetIdentityServerToken(_vastgoeddataGardavikAdmin);
        }

        private async Task<IdentityServerToken> GetIdentityServerToken(string klantKey)
        {
            // Shares the TokenCacheService with other services; the "VD_" prefix keeps this entry
            // apart from their keys.
            var tokenCacheKey = _cacheKeyPrefix + klantKey;

            // Try token out of cache
            if (_tokenCacheService.TryGetIdentityServerToken(tokenCacheKey, out var identityServerToken))
            {
                return identityServerToken;
            }

            // Wait until semaphore is released
            var entered = await _semaphore.WaitAsync(TimeSpan.FromMinutes(1));
            // After one minute without the permit, a TimeoutException is thrown and no permit is
            // released.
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

                // Checked before any network call, so incomplete configuration fails fast with one
                // logged list of the empty option fields.
                var emptyFields = _identityServerOptions?.GetEmptyFields(strict: false);
                if (emptyFields != null && emptyFields.Any())
                {
                    _logger.LogError("Not all identityserveroptionfields are set: " + string.Join(",", emptyFields));
                    // Returning inside try still releases the semaphore in finally.
                    return null;
                }

                var identityServerClient = _identityServerClientFactory.GetIdentityServerClient();

                // Requests a token from the identity server with the client from the factory;
                // failures reported in the response are handled by the IsError branch below.
                var tokenResponse = await identityServerClient.RequestToken().ConfigureAwait(false);

                // The server's error text is appended to the fixed message, and null is returned
                // without caching.
                if (tokenResponse.IsError)
                {
                    _logger.LogError(_defaultErrorMessage + " Error: " + tokenResponse.Error);
                    return null;
                }

                // ExpiresAt is a Unix time in seconds. Example: now 1000 and ExpiresIn 3600 give
                // 4600; IsExpired then reports true once the clock passes 4300, five minutes
                // early.
                identityServerToken = new IdentityServerToken()
                {
                    AccessToken = tokenResponse.AccessToken,
                    ExpiresIn = tokenResponse.ExpiresIn,
                    ExpiresAt = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds() + tokenResponse.ExpiresIn,
                    TokenType = tokenResponse.TokenType
                };

                // Stores the new token so waiting callers find it in their second cache check.
                _tokenCacheService?.AddIdentityServerToken(tokenCacheKey, identityServerToken);
            }
            finally
            {
                // Released on every path, including early returns and exceptions from the client.
                _semaphore.Release();
            }

            // Either a cached token from the second check or the freshly built one.
            return identityServerToken;
        }
        
        /// <summary>
        /// Resets the underlying resources
        /// </summary>
        public void Dispose()
        {
            _semaphore.Dispose();
        }
    }
}
