using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Nortavik.Vastgoeddata.Identity.Shared.Clients.Interfaces;
using Nortavik.Vastgoeddata.Identity.Shared.Configuration.Options;
using Nortavik.Vastgoeddata.Identity.Shared.Models;
using IdentityModel.Client;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;

namespace Nortavik.Vastgoeddata.Identity.Shared.Clients
{
    public class IdentityServerClient : IIdentityServerClient
    {
        private readonly IdentityServerOptions _identityServerOptions;
        private readonly HttpClient _httpClient;

        public IdentityServerClient(HttpClient client, IOptionsMonitor<IdentityServerOptions> identityServerOptions)
        {
            _identityServerOptions = identityServerOptions?.CurrentValue;
            _httpClient = client;
        }

        /// <summary>
        /// Requests an identity server token based on the Worker role and settings in the worker appsettings
        /// </summary>
        /// <returns>The IdentityServer4 response containing token information</returns>
        public async Task<TokenResponse> RequestToken()
        {
            try
            {
                var fullAuthenticationUri = new UriBuilder(_identityServerOptions.Authority)
                {
                    Path = _identityServerOptions.TokenRoute
                }.ToString();
                var passwordTokenRequest = new PasswordTokenRequest
                {
                    Address = fullAuthenticationUri,
                    ClientId = _identityServerOptions.ClientId,
                    ClientSecret = _identityServerOptions.ClientSecret,
                    Scope = _identityServerOptions.Scopes,
                    UserName = _identityServerOptions.UserName,
                    Password = _identityServerOptions.Password
                };

                return await _httpClient.RequestPasswordTokenAsync(passwordTokenRequest);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("An error occurred while requesting an token", e);
            }
        }

        public async Task<IdentityServerToken> RequestBuildingCloudIdentityServerToken(string vastgoeddataAccessToken,
            string klantId = default)
        {
            try
            {
                var tokenEndpoint = string.IsNullOrWhiteSpace(klantId)
                    ? _identityServerOptions.BuildingCloudTokenRoute
                    : $"{_identityServerOptions.BuildingCloudTokenRoute}/{klantId}";
                using var request = CreateGetRequest(tokenEndpoint, vastgoeddataAccessToken);
                return await SendHttpRequest<IdentityServerToken>(request).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException($"An error occurred while retrieving a BuildingCloud token from the IdentityServer for customer [{klantId}].", e);
            }
        }

        /// <summary>
        /// Gets the adresbron used in the system
        /// </summary>
        /// <returns></returns>
        public async Task<AddressSource> GetAdresbron(string vastgoeddataAccessToken)
        {
            using var request = CreateGetRequest("api/klant-koppelingen/adresbron", vastgoeddataAccessToken);
            var result = await SendHttpRequest<DataResponseClone<AddressSource>>(request).ConfigureAwait(false);
            return result.Data;
        }

        /// <summary>
        /// Gets the adresbron used in the system
        /// </summary>
        /// <returns></returns>
        public async Task<AddressSource> GetAdresbron(int klantId, string vastgoeddataAdminAccessToken)
        {
            using var request = CreateGetRequest($"api/klant-koppelingen/adresbron/{klantId}", vastgoeddataAdminAccessToken);
            var result = await SendHttpRequest<DataResponseClone<AddressSource>>(request).ConfigureAwait(false);
            return result.Data;
        }

        private HttpRequestMessage CreateGetRequest(string endpoint, string accessToken)
        {
            if (string.IsNullOrWhiteSpace(accessToken))
            {
                throw new ArgumentException("Argument cannot be null or empty", nameof(accessToken));
            }

            var uriBuilder = new UriBuilder(_identityServerOptions.Authority)
            {
                Path = endpoint
            };

            var request = new HttpRequestMessage(HttpMethod.Get, uriBuilder.Uri);
            request.SetBearerToken(accessToken);
            request.Headers.Add("Accept", "application/json");
            return request;
        }

        private async Task<T> SendHttpRequest<T>(HttpRequestMessage request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            using var response = await _httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            using var responseStream = await response.Content.ReadAsStreamAsync();
            using var sr = new StreamReader(responseStream);
            using (var reader = new JsonTextReader(sr))
            {
                var serializer = new JsonSerializer();
                return serializer.Deserialize<T>(reader);
            }
        }
    }
}
