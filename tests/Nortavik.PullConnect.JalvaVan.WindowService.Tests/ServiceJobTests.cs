/*
 * Runs the service host end to end against a shared fixture and a per-test API, then checks the
 * results in three places: captured log lines, the complete-*.json files the API writes into its
 * data folder, and the blobs in the customer container. Most tests go through RunService. It
 * starts the host with the fixture's settings plus per-test overrides, polls a done condition,
 * stops the host and returns its serializer, so that blobs can be decoded in the format the
 * service wrote them. Each test disposes its API through await using.
 */
using System.Data;
using System.Net;
using Azure.Storage.Blobs;
using Microsoft.AspNetCore.Builder;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Nortavik.PullConnect.JalvaVan.WindowService.Services;
using Nortavik.PullConnect.Shared.JalvaVan;
using Nortavik.PullConnect.Shared.JalvaVan.Models;
using Nortavik.Serialization;
using Nortavik.Serialization.MessagePack;

namespace Nortavik.PullConnect.JalvaVan.WindowService.Tests;

public class ServiceJobTests : IClassFixture<StandInsFixture>
{
	/// <summary>
	/// Upper bound passed to WaitFor in RunService; if the done condition stays false this long,
	/// the test fails with a TimeoutException.
	/// </summary>
	private static readonly TimeSpan Wait = TimeSpan.FromSeconds(60);
	private readonly StandInsFixture _standIns;

	public ServiceJobTests(StandInsFixture standIns)
	{
		_standIns = standIns;
	}

	[Fact]
	public async Task S1_HostDoesNotStartWhenNoDatabaseListens()
	{
		var (api, _) = await _standIns.StartApi();
		await using var _ = api;
		// FreePort returns a port whose listener has already been stopped, so nothing answers
		// there. The short connect timeout and zero retries make the connection failure surface
		// quickly.
		using var host = Program.CreateHostBuilder(_standIns.ServiceSettings(api,
			$"--JalvaVan:ConnectionString=Server=127.0.0.1,{StandInsFixture.FreePort()};Encrypt=False;Connect Timeout=2;ConnectRetryCount=0")).Build();
		using (var scope = host.Services.CreateScope())
		{
			// Both service types resolve to one instance within a scope, so code using either one
			// sees the same connection.
			Assert.Same(scope.ServiceProvider.GetRequiredService<SqlConnection>(), scope.ServiceProvider.GetRequiredService<IDbConnection>());
		}

		// Starting the host is expected to fail with the SQL error itself, so the database
		// connection is opened before the host reports started.
		await Assert.ThrowsAsync<SqlException>(() => host.StartAsync());
	}

	[Fact]
	public async Task S2_ServedScheduleMakesTheServiceSynchronize()
	{
		var (api, dataFolder) = await _standIns.StartApi(
			"--Schedule:CronExpression=*/2 * * * * *",
			"--Configurations:0:Context=eenheden",
			"--Configurations:0:Query=SELECT * FROM vw_JalvaVanEenheden",
			"--Configurations:0:MaxChangesBySubSet=100");
		await using var _ = api;
		var log = new LogCapture();

		// With startup synchronization off, a complete request can only come from the schedule
		// served by the API. The log assertion then confirms that this cron expression was
		// applied.
		await RunService(api, log, () => CompleteRequests(dataFolder).Any(), "--PullConnect:SynchronizeOnStartup=false");

		Assert.True(log.Contains("Update synchronization scheduler with '*/2 * * * * *'"));
	}

	[Fact]
	public async Task S2_WithoutScheduleTheServiceKeepsPollingAndSynchronizesNothing()
	{
		var (api, dataFolder) = await _standIns.StartApi(
			"--Configurations:0:Context=eenheden",
			"--Configurations:0:Query=SELECT * FROM vw_JalvaVanEenheden");
		await using var _ = api;
		var log = new LogCapture();

		// The API has no schedule configured, so each poll logs a not-found response. Three of
		// them show that polling went on, after which no complete request and no synchronization
		// start may appear.
		await RunService(api, log, () => log.Messages.Count(m => m.Contains("returned not-found")) >= 3,
			"--PullConnect:SynchronizeOnStartup=false");

		Assert.Empty(CompleteRequests(dataFolder));
		Assert.False(log.Contains("Start synchronizing"));
	}

	[Fact]
	public async Task S3_SynchronizationUploadsEachContextAndReportsTheBatch()
	{
		var (api, dataFolder) = await _standIns.StartApi(
			"--Configurations:0:Context=eenheden",
			"--Configurations:0:Query=SELECT * FROM vw_JalvaVanEenheden ORDER BY UnitId",
			"--Configurations:0:MaxChangesBySubSet=4",
			"--Configurations:1:Context=kapot",
			"--Configurations:1:Query=SELECT * FROM OntbrekendeView",
			"--Configurations:1:MaxChangesBySubSet=4");
		await using var _ = api;

		// ServiceSettings turns startup synchronization on by default, so one complete request
		// appears without any schedule. The returned serializer decodes the uploaded blobs.
		var serializer = await RunService(api, new LogCapture(), () => CompleteRequests(dataFolder).Any());

		var complete = JsonConvert.DeserializeObject<JalvaVanCompleteRequest>(File.ReadAllText(CompleteRequests(dataFolder).Single()));
		var succeeded = Assert.Single(complete.Succeeded);
		Assert.Equal("eenheden", succeeded.Context);
		Assert.NotEqual(default, succeeded.SynchronizationTimestamp);
		// The second context queries a table the SQL server does not have. It is reported as
		// failed with the server's message, while the first context still succeeds in the same
		// batch.
		var failed = Assert.Single(complete.Failed);
		Assert.Equal("kapot", failed.Context);
		Assert.Contains("no such table: OntbrekendeView", failed.ErrorMessage);

		var container = new BlobContainerClient(_standIns.BlobConnectionString, "customer-1");
		var columns = await Download<SqlViewColumns>(container, serializer, JalvaVanBlobPathFactory.GetColumnsPath(complete.BatchId, "eenheden", serializer.FileExtension));
		Assert.Equal(new[] { "UnitId", "Adres", "Oppervlakte", "WijzigingsDatum", "AfmeldDatum" }, columns.Select(c => c.Name));
		Assert.Equal(new[] { typeof(long), typeof(string), typeof(double), typeof(string), typeof(string) }, columns.Select(c => c.Type));

		var rows = new List<SqlViewRecord>();
		// Ten rows split at MaxChangesBySubSet 4 give sub record sets 0, 1 and 2 holding 4, 4 and
		// 2 rows, as the next assertion checks.
		for (var index = 0; index < 3; index++)
		{
			var subRecordSet = await Download<List<SqlViewRecord>>(container, serializer, JalvaVanBlobPathFactory.GetSubRecordSetPath(complete.BatchId, "eenheden", index, serializer.FileExtension));
			Assert.Equal(index < 2 ? 4 : 2, subRecordSet.Count);
			rows.AddRange(subRecordSet);
		}

		// The ORDER BY on UnitId makes the concatenated subsets come back as ids 1001 to 1010 in
		// order. Convert.ToInt64 accepts whatever integral type the deserializer yields.
		Assert.Equal(Enumerable.Range(1001, 10).Select(id => (long)id), rows.Select(row => Convert.ToInt64(row[0])));
		Assert.Equal("Dorpsstraat 1, Nortavik", rows[0][1]);
		// Database NULLs arrive as DBNull, and date columns arrive as strings, matching the column
		// types checked above.
		Assert.IsType<DBNull>(rows[0][4]);
		Assert.Equal("2026-06-30 00:00:00", rows[2][4]);
		Assert.IsType<DBNull>(rows[8][2]);

		// The statistics blob is JSON text rather than serializer output, so its path takes no
		// file extension and it is parsed with JsonConvert.
		var statistics = await container.GetBlobClient(JalvaVanBlobPathFactory.GetBatchStatisticPath(complete.BatchId, "eenheden")).DownloadContentAsync();
		var batchStatistics = JsonConvert.DeserializeObject<JalvaVanBatchStatistics>(statistics.Value.Content.ToString());
		Assert.Equal((10L, 3), (batchStatistics.RecordCount, batchStatistics.SubSetCount));
		Assert.Equal(("application/json; charset=utf-8", null), (statistics.Value.Details.ContentType, statistics.Value.Details.ContentEncoding));
		// No columns blob is written for the failed context.
		Assert.False(await container.GetBlobClient(JalvaVanBlobPathFactory.GetColumnsPath(complete.BatchId, "kapot", serializer.FileExtension)).ExistsAsync());
	}

	[Fact]
	public async Task S4_ApiCallsCarryTheIssuedBearerToken()
	{
		var (api, _) = await _standIns.StartApi("--Schedule:CronExpression=0 0 * * * *");
		await using var _ = api;
		using var host = Program.CreateHostBuilder(_standIns.ServiceSettings(api)).Build();
		using var scope = host.Services.CreateScope();

		// PullConnectClient gets its token from the identity endpoint set in ServiceSettings, so a
		// successful read shows the token was accepted. The plain HttpClient below sends no token
		// and is rejected with 401.
		var schedule = await scope.ServiceProvider.GetRequiredService<PullConnectClient>().TryGetSchedule("correlation", CancellationToken.None);

		Assert.Equal("0 0 * * * *", schedule.CronExpression);
		using var anonymous = new HttpClient();
		Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync(api.Urls.Single() + "/api/v1/schedule")).StatusCode);
	}

	[Fact]
	public async Task S4_MissingIdentitySettingsAreLoggedAndNoApiCallIsMade()
	{
		var (api, dataFolder) = await _standIns.StartApi(
			"--Schedule:CronExpression=* * * * * *",
			"--Configurations:0:Context=eenheden",
			"--Configurations:0:Query=SELECT * FROM vw_JalvaVanEenheden");
		await using var _ = api;
		var log = new LogCapture();

		// Clearing the password leaves the identity settings incomplete. The test waits for the
		// synchronization error, then checks that the cause was logged and that no schedule was
		// fetched and no batch completed.
		await RunService(api, log, () => log.Contains("An error occurred during Synchronization"), "--PullConnect:Identity:Password=");

		Assert.True(log.Contains("Not all identityserveroptionfields are set: Password"));
		Assert.False(log.Contains("Update synchronization scheduler"));
		Assert.Empty(CompleteRequests(dataFolder));
	}

	/// <summary>
	/// Adds the capture as a log provider so every host message reaches the test. The host is
	/// stopped in finally even when WaitFor times out, so a failing test leaves no running service.
	/// The serializer is taken from the same provider the service used.
	/// </summary>
	private async Task<IMessagePackNativeCompressionSerializer> RunService(WebApplication api, LogCapture log, Func<bool> done, params string[] settings)
	{
		using var host = Program.CreateHostBuilder(_standIns.ServiceSettings(api, settings))
			.ConfigureLogging(logging => logging.AddProvider(log))
			.Build();
		await host.StartAsync();
		try
		{
			StandInsFixture.WaitFor(done, Wait);
		}
		finally
		{
			await host.StopAsync();
		}

		return host.Services.GetRequiredService<IMessagePackNativeCompressionSerializer>();
	}

	/// <summary>
	/// The API writes completion reports as complete-*.json files in its data folder; an empty
	/// result means no batch was reported.
	/// </summary>
	private static string[] CompleteRequests(string dataFolder) => Directory.GetFiles(dataFolder, "complete-*.json");

	/// <summary>
	/// Reads the whole blob into memory and decodes it with the given serializer, which must be the
	/// one whose file extension built the path.
	/// </summary>
	private static async Task<T> Download<T>(BlobContainerClient container, ICompressionSerializer serializer, string path)
	{
		using var content = new MemoryStream((await container.GetBlobClient(path).DownloadContentAsync()).Value.Content.ToArray());
		return await serializer.Deserialize<T>(content);
	}
}
