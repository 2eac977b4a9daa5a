/*
 * Helpers over ISerializer, each in blocking and asynchronous form. They include generic
 * deserialize overloads that cast the result, clones made by serializing into a MemoryStream and
 * reading it back, and conversion to a byte array. The blocking helpers call only Serialize and
 * Deserialize, and the async ones only their Async counterparts, so each form stays on one code
 * path.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Nortavik.Serialization;

public static class SerializerExtensions
{
	public static T Deserialize<T>(this ISerializer serializer, Stream source)
	{
		if (source == null)
		{
			throw new ArgumentNullException(nameof(source));
		}

		// The cast throws InvalidCastException when a non-null result is not a T.
		return (T)serializer.Deserialize(source, typeof(T));
	}
	
	public static async Task<T> DeserializeAsync<T>(this ISerializer serializer, Stream source, CancellationToken cancellationToken = default)
	{
		if (source == null)
		{
			throw new ArgumentNullException(nameof(source));
		}

		return (T)await serializer.DeserializeAsync(source, typeof(T), cancellationToken).ConfigureAwait(false);
	}
	
	public static T Clone<T>(this ISerializer serializer, T instance)
	{
		if (instance == null)
		{
			return default;
		}

		// CloneAsync<T> uses typeof(T), but this passes the runtime type, so an object whose
		// declared type is a base class is read back as its derived type.
		return (T)Clone(serializer, instance, instance.GetType());
	}
	
	public static object Clone(this ISerializer serializer, object instance, Type type)
	{
		if (instance == null)
		{
			return null;
		}

		using var ms = new MemoryStream();
		serializer.Serialize(instance, ms);
		// Rewind after writing so Deserialize starts at the first serialized byte instead of the
		// end.
		ms.Position = 0;
		return serializer.Deserialize(ms, type);
	}
	
	public static async Task<T> CloneAsync<T>(this ISerializer serializer, T instance, CancellationToken cancellationToken = default)
	{
		if (instance == null)
		{
			return default;
		}

		return (T)await CloneAsync(serializer, instance, typeof(T), cancellationToken).ConfigureAwait(false);
	}
	
	public static async Task<object> CloneAsync(this ISerializer serializer, object instance, Type type, CancellationToken cancellationToken = default)
	{
		if (instance == null)
		{
			return null;
		}
		
		using var ms = new MemoryStream();
		await serializer.SerializeAsync(instance, ms, cancellationToken).ConfigureAwait(false);
		ms.Position = 0;
		return await serializer.DeserializeAsync(ms, type, cancellationToken).ConfigureAwait(false);
	}
	
	public static byte[] ToByteArray(this ISerializer serializer, object instance)
	{
		if (instance == null)
		{
			return null;
		}

		using var ms = new MemoryStream();
		serializer.Serialize(instance, ms);
		return ms.ToArray();
	}

	public static async Task<byte[]> ToByteArrayAsync(this ISerializer serializer, object instance, CancellationToken cancellationToken = default)
	{
		if (instance == null)
		{
			return null;
		}

		using var ms = new MemoryStream();
		await serializer.SerializeAsync(instance, ms, cancellationToken).ConfigureAwait(false);
		return ms.ToArray();
	}
}
