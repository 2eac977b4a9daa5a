using System.Threading.Tasks;
using Nortavik.Vastgoeddata.Identity.Shared.Models;
using IdentityModel.Client;

namespace Nortavik.Vastgoeddata.Identity.Shared.Clients.Interfaces
{
    /// <summary>
    /// Contract for token and adresbron requests. The GetAdresbron overload that takes an int
    /// klantId pairs it with an admin access token. The string klantId on the BuildingCloud token
    /// request is null when omitted.
    /// </summary>
    public interface IIdentityServerClient
    {
        /// <summary>
        /// Requests an identity server token based on the Worker role and settings in the worker appsettings
        /// </summary>
        /// <returns>The IdentityServer4 response containing token information</returns>
        Task<TokenResponse> RequestToken();
        /// <summary>
        /// Gets an token used for logging in to the BuildingCloud services that use identity
        /// </summary>
        /// <param name="vastgoeddataAccessToken"></param>
        /// <param name="klantId"></param>
        /// <returns></returns>
        Task<IdentityServerToken> RequestBuildingCloudIdentityServerToken(string vastgoeddataAccessToken, string klantId = default);
        /// <summary>
        /// Gets the adresbron used in the system
        /// </summary>
        /// <returns></returns>
        Task<AddressSource> GetAdresbron(string vastgoeddataAccessToken);
        /// <summary>
        /// Gets the adresbron used in the system
        /// </summary>
        /// <returns></returns>
        Task<AddressSource> GetAdresbron(int klantId, string vastgoeddataAdminAccessToken);
    }
}
