using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Nortavik.Extensions.Vastgoeddata.Configuration;
using Nortavik.Vastgoeddata.Identity.Shared.Clients;
using Nortavik.Vastgoeddata.Identity.Shared.Clients.Interfaces;

namespace Nortavik.Libraries.Tests;

public class ConfigurationTests
{
	public class SampleOptions
	{
		public string Value { get; set; }
	}

	private static readonly IConfiguration Configuration = new ConfigurationBuilder()
		.AddInMemoryCollection(new Dictionary<string, string> { ["Sample:Value"] = "from configuration" })
		.Build();

	[Fact]
	public void L8_TryAddOptionBindsTheSection()
	{
		// TryAddOption binds the "Sample" section, so Value comes from the in-memory
		// configuration.
		var services = new ServiceCollection().TryAddOption<SampleOptions>(Configuration, "Sample");

		Assert.True(services.IsRegistered<IConfigureOptions<SampleOptions>>());
		Assert.Equal("from configuration", services.BuildServiceProvider().GetRequiredService<IOptions<SampleOptions>>().Value.Value);
		// Registering the factory does not count as registering the client it builds; the check is
		// expected to look at the exact service type.
		Assert.False(new ServiceCollection().AddSingleton<IIdentityServerClientFactory, IdentityServerClientFactory>().IsRegistered<IIdentityServerClient>());
	}

	[Fact]
	public void TryAddOptionLeavesAnEarlierRegistrationInPlace()
	{
		// Configure registers an IConfigureOptions first, so TryAddOption must add nothing and
		// "earlier" must survive.
		var services = new ServiceCollection().Configure<SampleOptions>(options => options.Value = "earlier");

		services.TryAddOption<SampleOptions>(Configuration, "Sample");

		Assert.Equal("earlier", services.BuildServiceProvider().GetRequiredService<IOptions<SampleOptions>>().Value.Value);
		// A type that was never configured is not reported as registered.
		Assert.False(services.IsRegistered<IConfigureOptions<ConfigurationTests>>());
	}
}
