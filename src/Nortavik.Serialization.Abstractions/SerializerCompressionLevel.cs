/*
 * Compression choice passed to ICompressionSerializer.Serialize; Default is the zero value.
 */
namespace Nortavik.Serialization;

public enum SerializerCompressionLevel
{
	Default = 0,

	HighestCompression = 1,

	FastestSpeed = 2,
}
