/*
 * Builds the generic host as a Windows service with console logging and registers CronJobService
 * as its hosted service. It binds the "PullConnect" and "JalvaVan" configuration sections to
 * settings classes. It also registers the HTTP client, token, serialization and SQL services that
 * CronJobService resolves inside its per-operation scopes.
 */
using System.Threading.Tasks;
using Nortavik.PullConnect.JalvaVan.WindowService.Configuration;
using Nortavik.PullConnect.JalvaVan.WindowService.Models;
using Nortavik.PullConnect.JalvaVan.WindowService.Services;
using Nortavik.Serialization.MessagePack;
using Nortavik.Vastgoeddata.Identity.Shared.Configuration;
using Nortavik.Vastgoeddata.Identity.Shared.Configuration.Options;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Net.Http.Headers;

namespace Nortavik.PullConnect.JalvaVan.WindowService
{
    public class Program
    {
        public static Task Main(string[] args)
        {
            return CreateHostBuilder(args).Build().RunAsync();
        }

        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            return Host.CreateDefaultBuilder(args)
                .ConfigureLogging(ConfigureLogging)
                .ConfigureServices(ConfigureServices)
                .UseWindowsService();
        }

        private static void ConfigureLogging(HostBuilderContext context, ILoggingBuilder builder)
        {
            builder.AddConsole();
        }

        private static void ConfigureServices(
            HostBuilderContext hostContext,
            IServiceCollection services)
        {
            services.AddHostedService<CronJobService>();

            var configuration = hostContext.Configuration;

            // Settings read from configuration keys under these section names, such as
            // PullConnect:PollScheduleExpression.
            services.Configure<PullConnectSettings>(opt => configuration.Bind("PullConnect", opt));
            services.Configure<JalvaVanSettings>(opt => configuration.Bind("JalvaVan", opt));

            services.AddSingleton<IConfigureOptions<IdentityServerOptions>, IdentityServerOptionsConfigurator>();

            var retryPolicyFactory = new RetryPolicyFactory();

            // Typed client whose message handlers are recycled every 15 minutes, with a retry
            // policy created by passing 6 to CreateRetryAsync.
            services.AddHttpClient<PullConnectClient>()
                .SetHandlerLifetime(TimeSpan.FromMinutes(15))
                .AddPolicyHandler(retryPolicyFactory.CreateRetryAsync(6));

            services.AddMemoryCache();

            services.AddVastgoeddataTokenService(configuration, TokenServiceMiddleware.DefaultSection);

            services.AddMessagePackSerializers();

            services.AddSingleton<JsonSerializer>();

            services.AddTransient<ClientCredentialProvider>();

            // Scoped: each DI scope gets its own connection, and IDbConnection resolves to that
            // same instance within the scope.
            services.AddScoped<SqlConnection>(CreateSqlConnection);
            services.AddScoped<IDbConnection>(provider => provider.GetRequiredService<SqlConnection>());

            services.AddScoped<Synchronizer>();
            services.AddScoped<JalvaVanRepository>();
            services.AddScoped<SqlViewUploader>();

        }

        /// <summary>
        /// Returns an unopened connection built from JalvaVan:ConnectionString; callers open it,
        /// and the owning scope disposes it.
        /// </summary>
        private static SqlConnection CreateSqlConnection(IServiceProvider provider)
        {
            var options = provider.GetRequiredService<IOptions<JalvaVanSettings>>();

            return new SqlConnection(options.Value.ConnectionString);
        }
    }
}
