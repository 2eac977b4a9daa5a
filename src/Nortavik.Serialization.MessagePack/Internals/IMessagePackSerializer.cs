/*
 * Synchronous and async counterparts that turn JSON into MessagePack byte arrays, and async
 * decoding of a MessagePack stream into JSON text for debugging.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Nortavik.Serialization.MessagePack.Internals;

public interface IMessagePackSerializer : ISerializer
{
    byte[] ConvertFromJson(
        string json,
        CancellationToken cancellationToken = default);

    Task<byte[]> ConvertFromJsonAsync(
        Stream source,
        CancellationToken cancellationToken = default);

    Task<string> ConvertToJsonForDebugAsync(
        Stream source,
        CancellationToken cancellationToken = default);
}
