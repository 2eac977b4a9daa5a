// A caller of the Nortavik libraries: a Vastgoeddata and a BuildingCloud token and the adresbron from the identity
// server, a PullConnect event message with a trail step, and that message through the interop compression serializer.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Nortavik.Messaging;
using Nortavik.PullConnect.Shared;
using Nortavik.PullConnect.Shared.JalvaVan.Events;
using Nortavik.Serialization.MessagePack;
using Nortavik.Vastgoeddata.Identity.Shared.Clients.Interfaces;
using Nortavik.Vastgoeddata.Identity.Shared.Configuration;
using Nortavik.Vastgoeddata.Identity.Shared.Services;

// AddJsonFile is not marked optional, so a missing appsettings.json in the folder of the built
// program, not the working directory, throws here.
var configuration = new ConfigurationBuilder().SetBasePath(AppContext.BaseDirectory).AddJsonFile("appsettings.json").Build();
// GetRequiredService below throws unless these registrations supply both token services, the
// identity server client and the serializer.
using var services = new ServiceCollection()
	.AddLogging()
	.AddBuildingCloudTokenService(configuration)
	.AddMessagePackSerializers()
	.BuildServiceProvider();

var vastgoeddataToken = await services.GetRequiredService<VastgoeddataTokenService>().GetIdentityServerToken();
Console.WriteLine($"Vastgoeddata token: {vastgoeddataToken.AccessToken}");
// The BuildingCloud token and the adresbron are both requested with the Vastgoeddata access token,
// so that token has to be fetched first.
var buildingCloudToken = await services.GetRequiredService<BuildingCloudTokenService>().GetIdentityServerToken(vastgoeddataToken.AccessToken);
Console.WriteLine($"BuildingCloud token, until {DateTimeOffset.FromUnixTimeSeconds(buildingCloudToken.ExpiresAt):O}: {buildingCloudToken.AccessToken}");
var adresbron = await services.GetRequiredService<IIdentityServerClient>().GetAdresbron(vastgoeddataToken.AccessToken);
Console.WriteLine($"Adresbron: {adresbron.KlantKoppelingNaam} ({adresbron.ClientId})");

// Format "D" gives both identifiers in the hyphenated 36-character form.
var message = new JalvaVanSqlViewUploadCompleted { CorrelationId = Guid.NewGuid().ToString("D"), CustomerId = "1", BatchId = Guid.NewGuid().ToString("D") };
message.AddTrailStep(FlowIdentifier.JalvaVan);
Console.WriteLine($"Event type: {message.GetEventType()}, trail path: {message.GetTrailPath()}");

var serializer = services.GetRequiredService<IMessagePackInteropCompressionSerializer>();
using var compressed = new MemoryStream();
// The message goes in as Newtonsoft JSON text, not as the object, and the serializer writes its
// result into the memory stream.
await serializer.ConvertFromJson(JsonConvert.SerializeObject(message), compressed);
// Writing leaves the position at the end of the stream; without this rewind the read-back below
// would start past the data.
compressed.Position = 0;
Console.WriteLine($"As {serializer.MediaType} with {serializer.Encoding} ({compressed.Length} bytes), back out: {await serializer.ConvertToJsonForDebug(compressed)}");
