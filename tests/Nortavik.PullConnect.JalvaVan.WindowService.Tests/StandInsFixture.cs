/*
 * Provides the servers the service tests share: a TDS server seeded from a SQL script, and an
 * Azurite blob process on a free loopback port. The constructor finds the solution root, starts
 * both servers and blocks until Azurite accepts TCP connections. StartApi and ServiceSettings then
 * hand out matching connection details, so each test's API and the service point at the same
 * servers and credentials. WaitFor and FreePort are shared polling and port helpers, and
 * LogCapture collects log lines for assertions.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Logging;
using Nortavik.Stubs.PullConnectApi;
using Nortavik.Stubs.SqlServer;

namespace Nortavik.PullConnect.JalvaVan.WindowService.Tests;

/// <summary>Azurite and the SQL Server stand-in, shared by the service's tests; each test starts its own API stand-in.</summary>
public sealed class StandInsFixture : IDisposable
{
	/// <summary>
	/// StartApi registers these as user 0 of every API, and ServiceSettings has the service log in
	/// with them, so the two always agree.
	/// </summary>
	public const string UserName = "jalvavan-koppeling";
	public const string Password = "jalvavan-wachtwoord";

	private readonly Process _azurite;
	/// <summary>
	/// Azurite keeps its data in this temp folder, which Dispose deletes.
	/// </summary>
	private readonly string _azuriteFolder = Directory.CreateTempSubdirectory("azurite-").FullName;

	public StandInsFixture()
	{
		var root = AppContext.BaseDirectory;
		// Walks up from the test output folder until the solution file is found; the seed script
		// and the Azurite launcher are located relative to it.
		while (!File.Exists(Path.Combine(root, "Nortavik.PullConnect.JalvaVan.slnx")))
		{
			root = Path.GetDirectoryName(root)!;
		}

		// ServiceSettings reads the port from SqlServer.Port instead of assuming one.
		SqlServer = new TdsServer(0, Path.Combine(root, "stubs", "SqlServer", "seed.sql"));
		var azuritePort = FreePort();
		_azurite = Process.Start(new ProcessStartInfo(Path.Combine(root, "stubs", "azurite", "node_modules", ".bin", "azurite-blob"),
			$"--blobHost 127.0.0.1 --blobPort {azuritePort} --location {_azuriteFolder} --skipApiVersionCheck --disableTelemetry --silent"))!;
		BlobConnectionString = "DefaultEndpointsProtocol=http;AccountName=devstoreaccount1;" +
			"AccountKey=Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==;" +
			$"BlobEndpoint=http://127.0.0.1:{azuritePort}/devstoreaccount1;";
		// If Azurite does not accept a connection within 30 seconds, the partly built fixture is
		// disposed before rethrowing, since no caller receives the object to dispose it.
		try
		{
			WaitFor(() =>
			{
				try
				{
					using var client = new TcpClient();
					// A successful connect shows the port is listening; a refused connection
					// throws SocketException and the probe is retried.
					client.Connect(IPAddress.Loopback, azuritePort);
					return true;
				}
				catch (SocketException)
				{
					return false;
				}
			}, TimeSpan.FromSeconds(30));
		}
		catch
		{
			Dispose();
			throw;
		}
	}

	public TdsServer SqlServer { get; }

	public string BlobConnectionString { get; }

	/// <summary>
	/// Binds to port 0 so the OS picks an unused loopback port, then releases it so the caller can
	/// bind it.
	/// </summary>
	public static int FreePort()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	/// <summary>
	/// Polls on the calling thread, blocking it, every 200 ms. A condition that is already true
	/// returns at once. With a 30-second timeout there are about 150 checks before
	/// TimeoutException.
	/// </summary>
	public static void WaitFor(Func<bool> condition, TimeSpan timeout)
	{
		var stopwatch = Stopwatch.StartNew();
		while (!condition())
		{
			if (stopwatch.Elapsed > timeout)
			{
				throw new TimeoutException($"Condition not met within {timeout}.");
			}

			Thread.Sleep(200);
		}
	}

	/// <summary>Starts the PullConnect API and identity stand-in with the given settings, in a data folder of its own.</summary>
	public async Task<(WebApplication Api, string DataFolder)> StartApi(params string[] settings)
	{
		// A data folder per API keeps complete-*.json files from one test out of another.
		var dataFolder = Directory.CreateTempSubdirectory("pullconnect-api-").FullName;
		// Port 0 in --urls gives each API its own port, which is read back later from api.Urls.
		var api = PullConnectApiStub.Build(settings.Concat(new[]
		{
			"--urls=http://127.0.0.1:0",
			$"--DataFolder={dataFolder}",
			$"--BlobStorage:ConnectionString={BlobConnectionString}",
			$"--Users:0:UserName={UserName}",
			$"--Users:0:Password={Password}",
			"--Users:0:KlantId=1"
		}).ToArray());
		await api.StartAsync();
		return (api, dataFolder);
	}

	/// <summary>The service's settings, given as arguments, pointing at the stand-ins.</summary>
	public string[] ServiceSettings(WebApplication api, params string[] overrides)
	{
		// Single() requires exactly one listening URL, which StartApi's --urls provides.
		var endpoint = api.Urls.Single();
		// Overrides come last because later command-line values win for the same key. This lets a
		// test replace any default here, as S1 does with the connection string.
		return new[]
		{
			$"--PullConnect:Endpoint={endpoint}/",
			"--PullConnect:PollScheduleExpression=* * * * * *",
			"--PullConnect:SynchronizeOnStartup=true",
			$"--PullConnect:Identity:Authority={endpoint}",
			$"--PullConnect:Identity:UserName={UserName}",
			$"--PullConnect:Identity:Password={Password}",
			$"--JalvaVan:ConnectionString=Server=127.0.0.1,{SqlServer.Port};Database=JalvaVan;User Id=jalvavan;Password=jalvavan;Encrypt=False;Connect Timeout=5"
		}.Concat(overrides).ToArray();
	}

	public void Dispose()
	{
		// Kills the whole process tree so any children of the launched script stop too. It waits
		// for exit so the folder is deleted only after the process is gone.
		_azurite.Kill(entireProcessTree: true);
		_azurite.WaitForExit();
		SqlServer.Dispose();
		Directory.Delete(_azuriteFolder, recursive: true);
	}
}

/// <summary>Keeps what the service logs, so that a test can read it.</summary>
public sealed class LogCapture : ILoggerProvider, ILogger
{
	/// <summary>
	/// Uses a concurrent queue because the host logs from background threads while the test thread
	/// reads.
	/// </summary>
	public ConcurrentQueue<string> Messages { get; } = new();

	public bool Contains(string text) => Messages.Any(message => message.Contains(text));

	/// <summary>
	/// Every category shares this one logger and its queue.
	/// </summary>
	public ILogger CreateLogger(string categoryName) => this;

	/// <summary>
	/// Scopes are not tracked, so callers receive null.
	/// </summary>
	public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;

	public bool IsEnabled(LogLevel logLevel) => true;

	/// <summary>
	/// Stores the formatted message followed by the exception text when present, so tests can match
	/// on either.
	/// </summary>
	public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) =>
		Messages.Enqueue(formatter(state, exception) + (exception is null ? string.Empty : " " + exception));

	public void Dispose()
	{
	}
}
