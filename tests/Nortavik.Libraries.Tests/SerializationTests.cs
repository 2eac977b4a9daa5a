using System.Text;
using MessagePack;
using Microsoft.Extensions.DependencyInjection;
using Nortavik.PullConnect.Shared.JalvaVan.Models;
using Nortavik.Serialization;
using Nortavik.Serialization.MessagePack;
using Nortavik.Serialization.MessagePack.Internals;

namespace Nortavik.Libraries.Tests;

/// <summary>
/// Keys are property names, so the debug JSON below contains "Values".
/// </summary>
[MessagePackObject(keyAsPropertyName: true)]
public class Sample
{
	public string Name { get; set; }
	public DateTime When { get; set; }
	public int[] Values { get; set; }
}

public class SerializationTests
{
	private const string Json = "{\"Name\":\"unit\",\"When\":\"2026-01-02T03:04:05Z\",\"Values\":[1,2,3]}";
	private static readonly Sample Original = new() { Name = "unit", When = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), Values = new[] { 1, 2, 3 } };
	private readonly ServiceProvider _provider = new ServiceCollection().AddMessagePackSerializers().BuildServiceProvider();

	[Fact]
	public async Task L4_SqlViewRecordsRoundTripThroughTheNativeCompressionSerializer()
	{
		var serializer = _provider.GetRequiredService<IMessagePackNativeCompressionSerializer>();
		// The record mixes long, string, double and null; Assert.Equal needs SqlViewRecord to
		// compare by content.
		var records = new List<SqlViewRecord> { new(new object[] { 1001L, "Dorpsstraat 1", 72.5, null }) };

		var clone = await serializer.Clone(records);

		Assert.Equal(records, clone);
		// The native compression serializer writes Brotli: extension ".bin.br", content encoding
		// "br".
		Assert.Equal((".bin.br", "br"), (serializer.FileExtension, serializer.Encoding));
	}

	public static TheoryData<Type> PlainSerializers => new() { typeof(IMessagePackNativeSerializer), typeof(IMessagePackInteropSerializer) };

	[Theory]
	[MemberData(nameof(PlainSerializers))]
	public async Task PlainSerializersRoundTripAndConvertJson(Type serializerType)
	{
		var serializer = (IMessagePackSerializer)_provider.GetRequiredService(serializerType);

		AssertSample(serializer.Clone(Original));
		AssertSample(await serializer.CloneAsync(Original));
		AssertSample(serializer.Deserialize<Sample>(new MemoryStream(serializer.ToByteArray(Original))));
		var fromJson = serializer.ConvertFromJson("{\"Name\":\"unit\",\"Values\":[1,2,3]}");
		Assert.Equal("unit", serializer.Deserialize<Sample>(new MemoryStream(fromJson)).Name);
		Assert.Equal(fromJson, await serializer.ConvertFromJsonAsync(new MemoryStream(Encoding.UTF8.GetBytes("{\"Name\":\"unit\",\"Values\":[1,2,3]}"))));
		Assert.Contains("\"Values\":[1,2,3]", await serializer.ConvertToJsonForDebugAsync(new MemoryStream(await serializer.ToByteArrayAsync(Original))));
		var longText = new string('a', 200);
		// Output must stay readable by MessagePackSerializer with its default options, here for a
		// 200-character string.
		Assert.Equal(longText, MessagePackSerializer.Deserialize<string>(serializer.ToByteArray(longText)));
	}

	public static TheoryData<Type, SerializerCompressionLevel> CompressionSerializers()
	{
		var data = new TheoryData<Type, SerializerCompressionLevel>();
		// Every compression level is run through both the native and the interop serializer.
		foreach (var level in Enum.GetValues<SerializerCompressionLevel>())
		{
			data.Add(typeof(IMessagePackNativeCompressionSerializer), level);
			data.Add(typeof(IMessagePackInteropCompressionSerializer), level);
		}

		return data;
	}

	[Theory]
	[MemberData(nameof(CompressionSerializers))]
	public async Task CompressionSerializersRoundTripAtEveryLevel(Type serializerType, SerializerCompressionLevel level)
	{
		var serializer = (IMessagePackCompressionSerializer)_provider.GetRequiredService(serializerType);
		using var compressed = new MemoryStream();

		await serializer.Serialize(Original, compressed, level);

		// Serialize leaves the stream at its end, so it is rewound before each read.
		compressed.Position = 0;
		AssertSample(await serializer.Deserialize<Sample>(compressed));
		compressed.Position = 0;
		Assert.Contains("\"Values\":[1,2,3]", await serializer.ConvertToJsonForDebug(compressed));
	}

	[Fact]
	public async Task InteropCompressionSerializerReadsDatesWrittenAsJsonStrings()
	{
		var serializer = _provider.GetRequiredService<IMessagePackInteropCompressionSerializer>();
		using var fromText = new MemoryStream();
		using var fromStream = new MemoryStream();

		// The interop serializer must read the JSON date string back as a DateTime. The text and
		// stream overloads must give identical bytes.
		await serializer.ConvertFromJson(Json, fromText);
		await serializer.ConvertFromJson(new MemoryStream(Encoding.UTF8.GetBytes(Json)), fromStream);

		fromText.Position = 0;
		AssertSample(await serializer.Deserialize<Sample>(fromText));
		Assert.Equal(fromText.ToArray(), fromStream.ToArray());
	}

	private static void AssertSample(Sample sample)
	{
		// When is compared in UTC, because the round trip may return a different DateTimeKind.
		Assert.Equal((Original.Name, Original.When), (sample.Name, sample.When.ToUniversalTime()));
		Assert.Equal(Original.Values, sample.Values);
	}
}
