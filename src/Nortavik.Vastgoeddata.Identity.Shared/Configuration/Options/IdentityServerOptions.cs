using System.Collections.Generic;

namespace Nortavik.Vastgoeddata.Identity.Shared.Configuration.Options
{
    /// <summary>
    /// Stores the settings for communication with the identity server
    /// </summary>
    public class IdentityServerOptions
    {
        /// <summary>
        /// ClientSecret is required to gain an token for the client
        /// </summary>
        public string ClientSecret { get; set; }

        /// <summary>
        /// Authority is the url of the identity server to communicate with
        /// </summary>
        public string Authority { get; set; }

        /// <summary>
        /// ClientId is the clientId that needs to use for connection
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// Scopes used for connecting
        /// </summary>
        public string Scopes { get; set; }

        /// <summary>
        /// UserName name used to gain an token for the client
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Password name used to gain an token for the client
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// API naam waar we toegang toe nodig hebben middels het geven van de correcte claims
        /// </summary>
        public string ApiName { get; set; }

        /// <summary>
        /// Gets or sets the token endpoint route used to authenticate at identity server
        /// </summary>
        public string TokenRoute { get; set; }

        /// <summary>
        /// Gets or sets the endpoint route used to get an token to use with BuildingCloud services that use identity
        /// </summary>
        public string BuildingCloudTokenRoute { get; set; }

        /// <summary>
        /// Determines if all required fields have valid values
        /// </summary>
        /// <returns>True if everything is valid, else false</returns>
        public bool IsValid(bool strict = false)
        {
            // Whitespace-only values count as missing, the same as null or empty. ApiName and
            // BuildingCloudTokenRoute are not required in non-strict mode.
            if (string.IsNullOrWhiteSpace(Authority) ||
                string.IsNullOrWhiteSpace(Scopes) ||
                string.IsNullOrWhiteSpace(ClientId) ||
                string.IsNullOrWhiteSpace(ClientSecret) ||
                string.IsNullOrWhiteSpace(UserName) ||
                string.IsNullOrWhiteSpace(Password) ||
                string.IsNullOrWhiteSpace(TokenRoute))
            {
                return false;
            }

            // Strict mode also requires ApiName and BuildingCloudTokenRoute.
            if (strict)
            {
                if (string.IsNullOrWhiteSpace(ApiName) ||
                    string.IsNullOrWhiteSpace(BuildingCloudTokenRoute))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets a list of fields of which the value is empty
        /// </summary>
        /// <returns>List of fields that aren't filled</returns>
        public List<string> GetEmptyFields(bool strict = false)
        {
            // These checks mirror IsValid, so the list is empty exactly when IsValid(strict)
            // returns true. Keep both in step when adding a field.
            var fields = new List<string>();
            // Names are added in check order, so missing Scopes and Password gives ["Scopes",
            // "Password"].
            AddFieldIfEmpty(fields, Authority, nameof(Authority));
            AddFieldIfEmpty(fields, Scopes, nameof(Scopes));
            AddFieldIfEmpty(fields, ClientId, nameof(ClientId));
            AddFieldIfEmpty(fields, ClientSecret, nameof(ClientSecret));
            AddFieldIfEmpty(fields, UserName, nameof(UserName));
            AddFieldIfEmpty(fields, Password, nameof(Password));
            AddFieldIfEmpty(fields, TokenRoute, nameof(TokenRoute));
            if (strict)
            {
                AddFieldIfEmpty(fields,  ApiName, nameof(ApiName));
                AddFieldIfEmpty(fields, BuildingCloudTokenRoute, nameof(BuildingCloudTokenRoute));
            }
            return fields;
        }

        /// <summary>
        /// Uses the same whitespace rule as IsValid, so both methods agree on what counts as empty.
        /// </summary>
        private static void AddFieldIfEmpty(ICollection<string> fields, string field, string fieldName)
        {
            if (string.IsNullOrWhiteSpace(field))
            {
                fields.Add(fieldName);
            }
        }
    }
}
