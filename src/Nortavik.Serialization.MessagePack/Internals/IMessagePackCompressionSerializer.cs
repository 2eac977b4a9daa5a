/*
 * Contract for async MessagePack serialization to and from streams with compression, plus
 * conversion of JSON text or streams into MessagePack and back to JSON for debugging. Serialize
 * writes an object into a destination stream through a pipe set up by the given PipeOptions, and
 * Deserialize reads a stream back into an object of a runtime Type.
 */
using System;
using System.IO;
using System.IO.Pipelines;
using System.Threading;
using System.Threading.Tasks;

namespace Nortavik.Serialization.MessagePack.Internals;

public interface IMessagePackCompressionSerializer : ICompressionSerializer
{
    /// <summary>
    /// This overload takes no compression level, so the implementation picks one.
    /// </summary>
    Task Serialize(
        object instance,
        Stream destination,
        PipeOptions pipeOptions,
        CancellationToken cancellationToken = default);

    Task Serialize(
        object instance,
        Stream destination,
        SerializerCompressionLevel compressionLevel,
        PipeOptions pipeOptions,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The result is typed as object, so callers must cast it to the Type they passed in.
    /// </summary>
    Task<object> Deserialize(
        Stream source,
        Type type,
        int decompressedSizeHint,
        CancellationToken cancellationToken = default);

    Task ConvertFromJson(
        string json,
        Stream destination,
        CancellationToken cancellationToken = default);

    Task ConvertFromJson(
        Stream source,
        Stream destination,
        CancellationToken cancellationToken = default);

    Task<string> ConvertToJsonForDebug(
        Stream source,
        CancellationToken cancellationToken = default);
}
