/*
 * Contract for asynchronous compressing serializers: media type, encoding and file extension
 * describe the format, and each write takes a SerializerCompressionLevel.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Nortavik.Serialization;

public interface ICompressionSerializer
{
	string MediaType { get; }
	string Encoding { get; }
	string FileExtension { get; }

	Task<object> Deserialize(Stream source, Type type, CancellationToken cancellationToken = default);

	Task Serialize(object instance, Stream destination, SerializerCompressionLevel compressionLevel, CancellationToken cancellationToken = default);
}
