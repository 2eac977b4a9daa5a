/*
 * Binds an options type to a named configuration section only when nothing has configured that
 * type yet, so the first registration wins.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace Nortavik.Extensions.Vastgoeddata.Configuration
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection TryAddOption<T>(this IServiceCollection services, IConfiguration configuration, string section) where T : class
        {
            // Any earlier Configure call for T, from any source, makes this call skip the binding.
            if (!services.IsRegistered<IConfigureOptions<T>>())
                services.Configure<T>(options => configuration.GetSection(section).Bind(options));
            return services;
        }

        public static bool IsRegistered<T>(this IServiceCollection services)
        {
            // Matches the exact service type only.
            return services.FirstOrDefault(x => x.ServiceType == typeof(T)) != null;
        }
    }
}
