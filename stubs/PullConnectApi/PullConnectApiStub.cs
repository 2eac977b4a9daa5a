// Stand-in for the PullConnect API and the Nortavik identity server (neither can be had here): one plain
// ASP.NET minimal API that issues password-grant tokens to the users of its settings and serves the
// routes that the service and the identity library call, from its settings and an Azurite container.
using System.Collections.Concurrent;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text.Json;
using Azure.Storage.Blobs;
using Azure.Storage.Sas;
using Nortavik.PullConnect.Shared;
using Nortavik.PullConnect.Shared.JalvaVan.Models;
using Nortavik.PullConnect.Shared.Models;
using Nortavik.Vastgoeddata.Identity.Shared.Models;

namespace Nortavik.Stubs.PullConnectApi;

public static class PullConnectApiStub
{
	private const int ExpiresIn = 3600;
	private const string CallerKey = "caller";

	public static WebApplication Build(string[] args)
	{
		var app = WebApplication.CreateBuilder(args).Build();
		var settings = app.Configuration;
		var issued = new ConcurrentDictionary<string, StubUser>();

		app.MapPost("connect/token", async (HttpRequest request) =>
		{
			var form = await request.ReadFormAsync();
			var user = settings.GetSection("Users").Get<StubUser[]>()?
				.FirstOrDefault(u => u.UserName == form["username"] && u.Password == form["password"]);
			if (form["grant_type"] != "password" || user is null)
			{
				return Results.BadRequest(new { error = "invalid_grant" });
			}

			var token = CreateToken(user.KlantId, user.Roles);
			issued[token] = user;
			return Results.Json(new { access_token = token, expires_in = ExpiresIn, token_type = "Bearer", scope = form["scope"].ToString() });
		});

		// every other route wants a bearer token that this stand-in issued
		var api = app.MapGroup(string.Empty).AddEndpointFilter(async (context, next) =>
		{
			var authorization = context.HttpContext.Request.Headers.Authorization.ToString();
			if (!authorization.StartsWith("Bearer ") || !issued.TryGetValue(authorization["Bearer ".Length..], out var caller))
			{
				return Results.Unauthorized();
			}

			context.HttpContext.Items[CallerKey] = caller;
			return await next(context);
		});

		api.MapGet("api/v1/schedule", () =>
			settings.GetSection("Schedule").Get<ScheduleResponse>() is { CronExpression: not null } schedule
				? Results.Json(schedule)
				: Results.NotFound());

		api.MapGet("api/v1/jalvavan/configuration", async (HttpContext context) =>
		{
			var configurations = settings.GetSection("Configurations").Get<List<JalvaVanContextualConfiguration>>();
			if (configurations is not { Count: > 0 })
			{
				return Results.NotFound();
			}

			var container = new BlobContainerClient(settings["BlobStorage:ConnectionString"],
				BlobContainerNameConverter.FormatContainerName(Caller(context).KlantId.ToString()));
			await container.CreateIfNotExistsAsync();
			var endpoint = container.GenerateSasUri(BlobContainerSasPermissions.All, DateTimeOffset.UtcNow.AddSeconds(ExpiresIn));
			configurations.ForEach(configuration => configuration.Endpoint = endpoint);
			return Results.Json(new JalvaVanConfigurationResponse { BatchId = Guid.NewGuid().ToString("D"), Configurations = configurations });
		});

		api.MapPut("api/v1/jalvavan/complete", async (JalvaVanCompleteRequest complete) =>
		{
			var json = JsonSerializer.Serialize(complete, new JsonSerializerOptions { WriteIndented = true });
			app.Logger.LogInformation("Complete request for batch {BatchId}: {Request}", complete.BatchId, json);
			var folder = Path.Combine(app.Environment.ContentRootPath, settings["DataFolder"] ?? "data");
			Directory.CreateDirectory(folder);
			await File.WriteAllTextAsync(Path.Combine(folder, $"complete-{complete.BatchId}.json"), json);
			return Results.Ok();
		});

		var buildingCloudTokenRoute = settings["BuildingCloudTokenRoute"] ?? "api/buildingcloud/token";
		api.MapGet(buildingCloudTokenRoute, (HttpContext context) => BuildingCloudToken(Caller(context).KlantId));
		api.MapGet(buildingCloudTokenRoute + "/{klantId:int}", (int klantId) => BuildingCloudToken(klantId));
		api.MapGet("api/klant-koppelingen/adresbron", (HttpContext context) => Adresbron(settings, Caller(context).KlantId));
		api.MapGet("api/klant-koppelingen/adresbron/{klantId:int}", (int klantId) => Adresbron(settings, klantId));

		return app;
	}

	private static StubUser Caller(HttpContext context) => (StubUser)context.Items[CallerKey]!;

	// an unsigned JWT: this stand-in knows its tokens by the list of those it issued
	private static string CreateToken(int klantId, IEnumerable<string> roles) =>
		new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
			issuer: "nortavik-identity-stand-in",
			claims: roles.Select(role => new Claim(Claims.Role, role)).Append(new Claim(Claims.KlantId, klantId.ToString())),
			expires: DateTime.UtcNow.AddSeconds(ExpiresIn)));

	private static IResult BuildingCloudToken(int klantId) => Results.Json(new IdentityServerToken
	{
		AccessToken = CreateToken(klantId, Array.Empty<string>()),
		ExpiresIn = ExpiresIn,
		ExpiresAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ExpiresIn,
		TokenType = "Bearer"
	});

	private static IResult Adresbron(IConfiguration settings, int klantId) =>
		settings.GetSection("Klanten").Get<StubKlant[]>()?.FirstOrDefault(k => k.KlantId == klantId) is { } klant
			? Results.Json(new { data = new AddressSource { ClientId = klant.ClientId, KlantKoppelingNaam = klant.KlantKoppelingNaam } })
			: Results.NotFound();

	private sealed class StubUser
	{
		public string UserName { get; set; } = string.Empty;
		public string Password { get; set; } = string.Empty;
		public int KlantId { get; set; }
		public string[] Roles { get; set; } = Array.Empty<string>();
	}

	private sealed class StubKlant
	{
		public int KlantId { get; set; }
		public string ClientId { get; set; } = string.Empty;
		public string KlantKoppelingNaam { get; set; } = string.Empty;
	}
}
