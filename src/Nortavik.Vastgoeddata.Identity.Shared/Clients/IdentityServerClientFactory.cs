using System;
using Nortavik.Vastgoeddata.Identity.Shared.Clients.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace Nortavik.Vastgoeddata.Identity.Shared.Clients
{
    public class IdentityServerClientFactory : IIdentityServerClientFactory
    {
        private readonly IServiceProvider _serviceProvider;

        public IdentityServerClientFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Resolves from the injected provider on every call, so the lifetime follows the
        /// registration. Throws if IIdentityServerClient is not registered.
        /// </summary>
        public IIdentityServerClient GetIdentityServerClient() => _serviceProvider.GetRequiredService<IIdentityServerClient>();
    }
}
