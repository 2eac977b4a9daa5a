/*
 * Contract for a serializer described by media type and file extension, with blocking and
 * Task-based asynchronous forms of both deserialization and serialization.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Nortavik.Serialization;

public interface ISerializer
{
	string MediaType { get; }
	string FileExtension { get; }

	object Deserialize(Stream source, Type type);

	Task<object> DeserializeAsync(Stream source, Type type, CancellationToken cancellationToken = default);

	void Serialize(object instance, Stream destination);

	Task SerializeAsync(object instance, Stream destination, CancellationToken cancellationToken = default);
}
