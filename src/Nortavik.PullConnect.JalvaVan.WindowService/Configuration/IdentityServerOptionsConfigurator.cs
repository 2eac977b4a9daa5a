/*
 * Fills IdentityServerOptions from the "PullConnect:Identity" configuration section, then supplies
 * defaults for any property the section left null: a fixed scope, the "connect/token" route, and a
 * client id and secret from ClientCredentialProvider. The options framework calls Configure when
 * it builds the options.
 */
using Nortavik.PullConnect.JalvaVan.WindowService.Models;
using Nortavik.Vastgoeddata.Identity.Shared.Configuration.Options;
using Nortavik.Vastgoeddata.Identity.Shared.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

namespace Nortavik.PullConnect.JalvaVan.WindowService.Configuration;

public class IdentityServerOptionsConfigurator : IConfigureOptions<IdentityServerOptions>
{
    private readonly IConfiguration _configuration;
    private readonly ClientCredentialProvider _clientCredentialProvider;

    public IdentityServerOptionsConfigurator(
        IConfiguration configuration,
        ClientCredentialProvider clientCredentialProvider)
    {
        _configuration = configuration;
        _clientCredentialProvider = clientCredentialProvider;
    }

    public void Configure(IdentityServerOptions options)
    {
        // Binding runs first so the ??= lines below only fill gaps; any non-null bound value, even
        // an empty string, is kept.
        _configuration.Bind("PullConnect:Identity", options);

        options.Scopes ??= Scopes.PullConnectEnergieNta8800;
        options.TokenRoute ??= "connect/token";
        // The credential provider is called only when configuration supplied no value.
        options.ClientId ??= _clientCredentialProvider.GetClientId();
        options.ClientSecret ??= _clientCredentialProvider.GetClientSecret();
    }
}
