/*
 * Abstract base for ICompressionSerializer that leaves the media type, encoding, file extension
 * and both stream operations to each concrete serializer.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Nortavik.Serialization;

public abstract class CompressionSerializerBase : ICompressionSerializer
{
	public abstract string MediaType { get; }
	public abstract string Encoding { get; }
	public abstract string FileExtension { get; }

	public abstract Task<object> Deserialize(Stream source, Type type, CancellationToken cancellationToken = default);

	public abstract Task Serialize(object instance, Stream destination, SerializerCompressionLevel compressionLevel, CancellationToken cancellationToken = default);
}
