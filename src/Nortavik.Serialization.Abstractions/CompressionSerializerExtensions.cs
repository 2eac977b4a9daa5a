/*
 * Convenience methods over ICompressionSerializer. They add a serialize overload that picks the
 * default compression level, a generic deserialize that casts its result, and clone and byte-array
 * helpers that round-trip through an in-memory stream. Clone and ToByteArray both write through
 * the extension Serialize, so they use the same null checks and the Default level.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Nortavik.Serialization;

public static class CompressionSerializerExtensions
{
	public static Task Serialize(this ICompressionSerializer serializer, object instance, Stream destination, CancellationToken cancellationToken = default)
	{
		if (instance == null)
		{
			throw new ArgumentNullException(nameof(instance));
		}

		if (destination == null)
		{
			throw new ArgumentNullException(nameof(destination));
		}

		return serializer.Serialize(instance, destination, SerializerCompressionLevel.Default, cancellationToken);
	}
	
	public static async Task<T> Deserialize<T>(this ICompressionSerializer serializer, Stream source, CancellationToken cancellationToken = default)
	{
		if (source == null)
		{
			throw new ArgumentNullException(nameof(source));
		}

		return (T)await serializer.Deserialize(source, typeof(T), cancellationToken).ConfigureAwait(false);
	}
	
	public static async Task<T> Clone<T>(this ICompressionSerializer serializer, T instance, CancellationToken cancellationToken = default)
	{
		// A null instance returns default(T) and never reaches the serializer.
		if (instance == null)
		{
			return default;
		}

		return (T)await Clone(serializer, instance, typeof(T), cancellationToken).ConfigureAwait(false);
	}
	
	public static async Task<object> Clone(this ICompressionSerializer serializer, object instance, Type type, CancellationToken cancellationToken = default)
	{
		if (instance == null)
		{
			return null;
		}

		using var ms = new MemoryStream();
		await Serialize(serializer, instance, ms, cancellationToken).ConfigureAwait(false);
		// Writing leaves the stream at its end, so rewinding lets Deserialize read the bytes just
		// written.
		ms.Position = 0;
		return await serializer.Deserialize(ms, type, cancellationToken).ConfigureAwait(false);
	}
	
	public static async Task<byte[]> ToByteArray(this ICompressionSerializer serializer, object instance, CancellationToken cancellationToken = default)
	{
		if (instance == null)
		{
			return null;
		}

		using var ms = new MemoryStream();
		await Serialize(serializer, instance, ms, cancellationToken).ConfigureAwait(false);
		// ToArray copies the whole buffer whatever Position is, so no rewind is needed here.
		return ms.ToArray();
	}
}
