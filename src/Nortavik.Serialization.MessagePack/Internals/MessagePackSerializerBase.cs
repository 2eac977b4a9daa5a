/*
 * Uncompressed MessagePack serialization over streams, plus JSON conversion, all using the options
 * the subclass passes in. Every method checks its arguments, and the reading methods take
 * source.Length first, so they need seekable input. An empty source short-circuits to null, an
 * empty array or a null string without reaching MessagePackSerializer. Serialization uses the
 * object's runtime type.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MessagePack;

namespace Nortavik.Serialization.MessagePack.Internals
{
    internal abstract class MessagePackSerializerBase : SerializerBase, IMessagePackSerializer
    {
        /// <summary>
        /// Null leaves MessagePackSerializer on its default options.
        /// </summary>
        private readonly MessagePackSerializerOptions? _messagePackSerializerOptions;

        protected MessagePackSerializerBase(MessagePackSerializerOptions? messagePackSerializerOptions = default)
        {
            _messagePackSerializerOptions = messagePackSerializerOptions;
        }

        public override string MediaType => Constants.MessagePackMediaType;

        public override string FileExtension => Constants.MessagePackFileExtension;

        public override object? Deserialize(Stream source, Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // A zero-length source returns null without calling the deserializer, which reads one
            // value from the stream.
            return source.Length == 0
                ? null
                : MessagePackSerializer.Deserialize(type, source, _messagePackSerializerOptions);
        }
        
        /// <summary>
        /// Same rules as Deserialize, awaiting the library's asynchronous read.
        /// </summary>
        public override async Task<object?> DeserializeAsync(Stream source, Type type, CancellationToken cancellationToken = default)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            if (source == null)
                throw new ArgumentNullException(nameof(source));

            return source.Length == 0
                ? null
                : await MessagePackSerializer
                    .DeserializeAsync(type, source, _messagePackSerializerOptions, cancellationToken)
                    .ConfigureAwait(false);
        }


        public override void Serialize(object? instance, Stream destination)
        {
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));

            if (destination == null)
                throw new ArgumentNullException(nameof(destination));

            // Passing instance.GetType() rather than object serializes the members of the actual
            // runtime type.
            MessagePackSerializer.Serialize(
                instance.GetType(),
                destination,
                instance,
                _messagePackSerializerOptions);
        }

        /// <summary>
        /// Returns the library's task directly, so argument errors throw synchronously while
        /// serialization errors surface on the task.
        /// </summary>
        public override Task SerializeAsync(object? instance, Stream destination, CancellationToken cancellationToken = default)
        {
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));

            if (destination == null)
                throw new ArgumentNullException(nameof(destination));

            return MessagePackSerializer.SerializeAsync(
                instance.GetType(),
                destination,
                instance,
                _messagePackSerializerOptions,
                cancellationToken);
        }


        public async Task<byte[]> ConvertFromJsonAsync(Stream source, CancellationToken cancellationToken = default)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // Empty input gives an empty array; otherwise the whole stream is read as text, with
            // StreamReader detecting the encoding, and converted in one piece.
            return source.Length == 0
                ? Array.Empty<byte>()
                : MessagePackSerializer.ConvertFromJson(
                    await new StreamReader(source).ReadToEndAsync().ConfigureAwait(false),
                    _messagePackSerializerOptions,
                    cancellationToken);
        }

        public byte[] ConvertFromJson(string json, CancellationToken cancellationToken = default)
        {
            if (json == null)
                throw new ArgumentNullException(nameof(json));

            // Returns uncompressed MessagePack bytes for the JSON text.
            return MessagePackSerializer.ConvertFromJson(json, _messagePackSerializerOptions, cancellationToken);
        }

        public async Task<string> ConvertToJsonForDebugAsync(
            Stream source,
            CancellationToken cancellationToken = default)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // An empty source returns null despite the string return type.
            if (source.Length == 0)
                return null!;

            using MemoryStream ms = new();
            // The stream is copied into memory because the JSON conversion here works on one
            // complete byte array.
            await source.CopyToAsync(ms, cancellationToken).ConfigureAwait(false);

            return MessagePackSerializer.ConvertToJson(
                ms.ToArray(),
                _messagePackSerializerOptions,
                cancellationToken);
        }
    }
}
