// Starts the SQL Server stand-in (see TdsServer): settings Port and SeedFile, from appsettings.json or the command line.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Nortavik.Stubs.SqlServer;

var builder = Host.CreateApplicationBuilder(args);
using var server = new TdsServer(builder.Configuration.GetValue<int>("Port"), builder.Configuration["SeedFile"]);
Console.WriteLine($"SQL Server stand-in (TDS on SQLite) listening on 127.0.0.1:{server.Port}, seeded from {builder.Configuration["SeedFile"]}");
await builder.Build().RunAsync();
