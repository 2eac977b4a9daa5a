using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Nortavik.Stubs.PullConnectApi;
using Nortavik.Vastgoeddata.Identity.Shared.Clients.Interfaces;
using Nortavik.Vastgoeddata.Identity.Shared.Configuration;
using Nortavik.Vastgoeddata.Identity.Shared.Configuration.Options;
using Nortavik.Vastgoeddata.Identity.Shared.Extensions;
using Nortavik.Vastgoeddata.Identity.Shared.Localization;
using Nortavik.Vastgoeddata.Identity.Shared.Models;
using Nortavik.Vastgoeddata.Identity.Shared.Services;

namespace Nortavik.Libraries.Tests;

/// <summary>The identity server stand-in, with a koppeling user of klant 1 and a Gardavik admin of klant 99.</summary>
public sealed class IdentityStandInFixture : IAsyncLifetime
{
	/// <summary>
	/// Port 0 lets the system pick a free port, and Server.Urls then holds the bound address used
	/// as Authority. Only klant 1 has a Klanten entry, so an adresbron of any other klant fails.
	/// </summary>
	public WebApplication Server { get; } = PullConnectApiStub.Build(new[]
	{
		"--urls=http://127.0.0.1:0",
		"--Users:0:UserName=koppeling", "--Users:0:Password=geheim", "--Users:0:KlantId=1", "--Users:0:Roles:0=Koppeling",
		"--Users:1:UserName=admin", "--Users:1:Password=geheim", "--Users:1:KlantId=99", "--Users:1:Roles:0=Gardavik admin",
		"--Klanten:0:KlantId=1", "--Klanten:0:ClientId=jalvavan-1", "--Klanten:0:KlantKoppelingNaam=JalvaVan"
	});

	/// <summary>The services a caller registers with AddBuildingCloudTokenService, signing in as the given user.</summary>
	public ServiceProvider Services(string userName) => new ServiceCollection()
		.AddLogging()
		.AddBuildingCloudTokenService(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
		{
			["IdentityServerOptions:Authority"] = Server.Urls.Single(),
			["IdentityServerOptions:TokenRoute"] = "connect/token",
			["IdentityServerOptions:BuildingCloudTokenRoute"] = "api/buildingcloud/token",
			["IdentityServerOptions:ClientId"] = "client",
			["IdentityServerOptions:ClientSecret"] = "secret",
			["IdentityServerOptions:Scopes"] = Scopes.Vastgoeddata,
			["IdentityServerOptions:UserName"] = userName,
			["IdentityServerOptions:Password"] = "geheim"
		}).Build())
		.BuildServiceProvider();

	/// <summary>
	/// Services reads Server.Urls.Single(), so it must only be called after this start has bound
	/// the port.
	/// </summary>
	public Task InitializeAsync() => Server.StartAsync();

	public async Task DisposeAsync() => await Server.DisposeAsync();
}

public class IdentityTests : IClassFixture<IdentityStandInFixture>
{
	private readonly IdentityStandInFixture _identity;

	public IdentityTests(IdentityStandInFixture identity)
	{
		_identity = identity;
	}

	[Fact]
	public async Task L6_BuildingCloudTokenAndAdresbronOfTheCallersOwnKlant()
	{
		using var services = _identity.Services("koppeling");
		// The password-grant vastgoeddata token is what gets exchanged for a BuildingCloud token.
		var vastgoeddataToken = await services.GetRequiredService<VastgoeddataTokenService>().GetIdentityServerToken();
		var tokenService = services.GetRequiredService<BuildingCloudTokenService>();

		var token = await tokenService.GetIdentityServerToken(vastgoeddataToken.AccessToken);

		Assert.Equal("1", KlantIdOf(token));
		// A second call with the same access token must return the same instance, so tokens are
		// cached per caller.
		Assert.Same(token, await tokenService.GetIdentityServerToken(vastgoeddataToken.AccessToken));
		// Klant 1 is the caller's own klant, so the koppeling user gets it without the admin role.
		Assert.Equal("1", KlantIdOf(await tokenService.GetIdentityServerTokenUsingGardavikAdminPermissions(1)));
		var adresbron = await services.GetRequiredService<IIdentityServerClient>().GetAdresbron(vastgoeddataToken.AccessToken);
		Assert.Equal(("jalvavan-1", "JalvaVan"), (adresbron.ClientId, adresbron.KlantKoppelingNaam));
	}

	[Fact]
	public async Task AnotherKlantsTokenOnlyWithTheGardavikAdminRole()
	{
		using var koppeling = _identity.Services("koppeling");
		using var admin = _identity.Services("admin");

		// Another klant without the Gardavik admin role gives null, not an exception.
		Assert.Null(await koppeling.GetRequiredService<BuildingCloudTokenService>().GetIdentityServerTokenUsingGardavikAdminPermissions(2));
		var adminService = admin.GetRequiredService<BuildingCloudTokenService>();
		// The admin belongs to klant 99 but receives a token carrying klant 2, which needs no
		// Klanten entry.
		var token = await adminService.GetIdentityServerTokenUsingGardavikAdminPermissions(2);
		Assert.Equal("2", KlantIdOf(token));
		Assert.Same(token, await adminService.GetIdentityServerTokenUsingGardavikAdminPermissions(2));
	}

	[Fact]
	public async Task AdresbronOfAnUnknownKlantFails()
	{
		using var admin = _identity.Services("admin");
		var accessToken = (await admin.GetRequiredService<VastgoeddataTokenService>().GetIdentityServerToken()).AccessToken;

		await Assert.ThrowsAsync<HttpRequestException>(() => admin.GetRequiredService<IIdentityServerClient>().GetAdresbron(5, accessToken));
		Assert.Equal("jalvavan-1", (await admin.GetRequiredService<IIdentityServerClient>().GetAdresbron(1, accessToken)).ClientId);
	}

	[Fact]
	public void IdentityServerOptionsValidation()
	{
		var options = new IdentityServerOptions
		{
			Authority = "http://127.0.0.1", Scopes = "s", ClientId = "c", ClientSecret = "x", UserName = "u", Password = "p", TokenRoute = "connect/token"
		};

		Assert.True(options.IsValid());
		// Strict mode also requires ApiName and BuildingCloudTokenRoute, reported in that order.
		Assert.False(options.IsValid(strict: true));
		Assert.Empty(options.GetEmptyFields());
		Assert.Equal(new[] { "ApiName", "BuildingCloudTokenRoute" }, options.GetEmptyFields(strict: true));
		// A value of only whitespace counts as empty.
		options.Password = " ";
		Assert.False(options.IsValid());
		Assert.Equal(new[] { "Password" }, options.GetEmptyFields());
	}

	/// <summary>
	/// ExpiresAt is in Unix seconds. With 6 minutes left the token is still valid; with 4 minutes
	/// left, or 1 minute past, it is expired.
	/// </summary>
	[Theory]
	[InlineData(6 * 60, false)]
	[InlineData(4 * 60, true)]
	[InlineData(-60, true)]
	public void TokenCountsAsExpiredFiveMinutesBeforeItExpires(int secondsLeft, bool expired)
	{
		var token = new IdentityServerToken { ExpiresAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + secondsLeft };

		Assert.Equal(expired, token.IsExpired());
	}

	[Fact]
	public void L7_DutchIdentityErrors()
	{
		var describer = new DutchIdentityErrorDescriber();

		Assert.Equal("Wachtwoorden moeten tenminste 8 karakters bevatten.", describer.PasswordTooShort(8).Description);
		Assert.Equal(nameof(describer.DuplicateEmail), describer.DuplicateEmail("a@b.nl").Code);
	}

	/// <summary>
	/// A permission claim holding one of the asked flags suffices. AssertModule accepts any listed
	/// module, but only from a Module claim, never from ExterneModule.
	/// </summary>
	public static TheoryData<Func<AuthorizationPolicyBuilder, AuthorizationPolicyBuilder>, string, string, bool> Policies => new()
	{
		{ p => p.AssertPermission(Permissions.FotosBeheren | Permissions.DataBewerken), Claims.Permission, ((int)Permissions.FotosBeheren).ToString(), true },
		{ p => p.AssertPermission(Permissions.FotosBeheren | Permissions.DataBewerken), Claims.Permission, ((int)Permissions.AdressenBeheren).ToString(), false },
		{ p => p.AssertModule("mjop", "bim"), Claims.Module, "bim", true },
		{ p => p.AssertModule("mjop"), Claims.ExterneModule, "mjop", false },
		{ p => p.AssertExternalModule("sam"), Claims.ExterneModule, "sam", true },
		{ p => p.AssertRole(Roles.GardavikAdmin), Claims.Role, Roles.GardavikAdmin, true },
		{ p => p.AssertRole(Roles.GardavikAdmin), Claims.Role, Roles.Koppeling, false }
	};

	[Theory]
	[MemberData(nameof(Policies))]
	public async Task PolicyAssertions(Func<AuthorizationPolicyBuilder, AuthorizationPolicyBuilder> assert, string claimType, string claimValue, bool allowed)
	{
		var authorization = new ServiceCollection().AddLogging().AddAuthorizationCore().BuildServiceProvider().GetRequiredService<IAuthorizationService>();
		var user = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(claimType, claimValue) }, "test"));

		// No resource is passed, and each case builds its policy from a fresh builder.
		var result = await authorization.AuthorizeAsync(user, null, assert(new AuthorizationPolicyBuilder()).Build());

		Assert.Equal(allowed, result.Succeeded);
	}

	/// <summary>
	/// The JWT is only read, not validated, and must carry exactly one klant id claim.
	/// </summary>
	private static string KlantIdOf(IdentityServerToken token) =>
		new JwtSecurityToken(token.AccessToken).Claims.Single(claim => claim.Type == Claims.KlantId).Value;
}
