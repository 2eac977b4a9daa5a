/*
 * Keeps identity server tokens in a thread-shared dictionary keyed by string. Lookups treat a
 * token as missing once it falls within five minutes of its ExpiresAt, using
 * IdentityServerToken.IsExpired. A repeating System.Timers.Timer, started in either constructor,
 * removes such entries on a fixed interval. The token services use a single instance with their
 * own key prefixes, so keys only need to be unique across those prefixes.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Nortavik.Vastgoeddata.Identity.Shared.Models;

namespace Nortavik.Vastgoeddata.Identity.Shared.Services
{
    public class TokenCacheService
    {
        /// <summary>
        /// A ConcurrentDictionary is needed because the token services add entries while timer
        /// callbacks remove them, each on its own thread.
        /// </summary>
        private readonly ConcurrentDictionary<string, IdentityServerToken> _identityServerTokens = new ConcurrentDictionary<string, IdentityServerToken>();

        /// <summary>
        /// Constructor 
        /// </summary>
        public TokenCacheService()
        {
            // Default of 60 minutes
            SetTimerToRemoveExpiredTokens(60 * 60 * 1000);
        }

        /// <summary>
        /// Constructor with a custom interval for the timer to clean expired tokens from cache
        /// </summary>
        /// <param name="removeExpiredTokensInterval"></param>
        public TokenCacheService(double removeExpiredTokensInterval)
        {
            // The interval is in milliseconds; a value of zero or less makes the Timer constructor
            // throw ArgumentException.
            SetTimerToRemoveExpiredTokens(removeExpiredTokensInterval);
        }


        /// <summary>
        /// Returns null both for a missing key and for an expired token.
        /// </summary>
        [Obsolete("Deprecated. Instead use " + nameof(TryGetIdentityServerToken) + "()")]
        public IdentityServerToken GetIdentityServerToken(string key)
        {
            if (TryGetIdentityServerToken(key, out var identityServerToken))
            {
                return identityServerToken;
            }

            return null;
        }
        
        public bool TryGetIdentityServerToken(string key, out IdentityServerToken identityServerToken)
        {
            // An expired entry stays in the dictionary until the timer removes it, but it is
            // already reported as missing here.
            if (_identityServerTokens.TryGetValue(key, out var token) && !token.IsExpired())
            {
                identityServerToken = token;
                return true;
            }

            identityServerToken = null;
            return false;
        }
        
        public void AddIdentityServerToken(string key, IdentityServerToken identityServerToken)
        {
            // A null token is dropped, so a failed fetch leaves no entry and the next lookup tries
            // again.
            if (identityServerToken == null)
            {
                return;
            }

            // Last write wins: an existing entry for the key is replaced by the new token.
            _identityServerTokens.AddOrUpdate(key, identityServerToken, (existingKey, existingValue) => identityServerToken);
        }

        private void SetTimerToRemoveExpiredTokens(double interval)
        {
            // The default constructor passes 60 * 60 * 1000 = 3,600,000 ms, which is one hour.
            var timer = new System.Timers.Timer(interval);

            timer.Elapsed += TimerOnElapsed;
            // AutoReset true makes Elapsed fire again after each interval and not only once.
            timer.AutoReset = true;
            timer.Enabled = true;
        }

        private void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            RemoveExpiredTokens();
        }

        private void RemoveExpiredTokens()
        {
            // Keys are collected into a list first, and the dictionary is changed only after the
            // enumeration has finished.
            var tokensToRemove = _identityServerTokens
                .Where(x => x.Value.IsExpired())
                .Select(x => x.Key)
                .ToList();

            // TryRemove does nothing for a key that is already gone.
            foreach (var key in tokensToRemove)
            {
                _identityServerTokens.TryRemove(key, out _);
            }
        }
    }
}
