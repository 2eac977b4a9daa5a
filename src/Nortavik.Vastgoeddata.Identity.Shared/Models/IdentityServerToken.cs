using System;

namespace Nortavik.Vastgoeddata.Identity.Shared.Models
{
    public class IdentityServerToken
    {
        public string AccessToken { get; set; }

        public long ExpiresIn { get; set; }
        public long ExpiresAt { get; set; }

        public string TokenType { get; set; }

        /// <summary>
        /// Check of het token bijna verlopen is, gebruik hierbij een nieuwe token voordat deze expired
        /// </summary>
        /// <returns></returns>
        public bool IsExpired()
        {
            return (new DateTimeOffset(DateTime.UtcNow.AddMinutes(5))).ToUnixTimeSeconds() > ExpiresAt;
        }
    }
}
