/*
 * Abstract base for ISerializer with every member left abstract, so a concrete serializer must
 * supply its media type, file extension, and both the blocking and asynchronous read and write
 * methods.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Nortavik.Serialization;

public abstract class SerializerBase : ISerializer
{
	public abstract string MediaType { get; }
	public abstract string FileExtension { get; }

	public abstract object Deserialize(Stream source, Type type);

	public abstract Task<object> DeserializeAsync(Stream source, Type type, CancellationToken cancellationToken = default);

	public abstract void Serialize(object instance, Stream destination);

	public abstract Task SerializeAsync(object instance, Stream destination, CancellationToken cancellationToken = default);
}
