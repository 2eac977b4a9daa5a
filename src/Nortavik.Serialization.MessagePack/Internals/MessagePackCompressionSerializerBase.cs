/*
 * Serializes objects to Brotli-compressed MessagePack and back, and converts between JSON and that
 * format. Serialization runs two tasks over one Pipe: the serializer writes into it through
 * BufferedPipeWriter while another task copies it through a compressor into the destination.
 * Deserialization decompresses fully into memory first, while the debug JSON path decompresses
 * into a pipe that a converter drains. Each pipe side is completed in a finally block so the
 * opposite task can finish.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.IO.Pipelines;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Nortavik.Serialization.MessagePack.Extensions;
using Brotli;
using MessagePack;
using MessagePack.Internal;
using BrotliStream = Brotli.BrotliStream;

namespace Nortavik.Serialization.MessagePack.Internals
{
    internal abstract class MessagePackCompressionSerializerBase : CompressionSerializerBase,
        IMessagePackCompressionSerializer
    {
        /// <summary>
        /// Null leaves MessagePackSerializer on its own default options.
        /// </summary>
        private readonly MessagePackSerializerOptions? _messagePackSerializerOptions;
        /// <summary>
        /// Used whenever a caller passes no pipe options; its pause and resume thresholds throttle
        /// the side that writes into the pipe.
        /// </summary>
        private readonly PipeOptions _defaultPipeOptions;

        protected MessagePackCompressionSerializerBase(
            PipeOptions defaultPipeOptions,
            MessagePackSerializerOptions? messagePackSerializerOptions = default)
        {
            _defaultPipeOptions = defaultPipeOptions ?? throw new ArgumentNullException(nameof(defaultPipeOptions));
            _messagePackSerializerOptions = messagePackSerializerOptions;
        }

        public override string MediaType => Constants.MessagePackMediaType;

        public override string Encoding => Constants.BrotliEncoding;

        public override string FileExtension => Constants.MessagePackFileExtension + Constants.BrotliFileExtension;

        public override Task<object?> Deserialize(Stream source, Type type, CancellationToken cancellationToken = default)
        {
            return Deserialize(source, type, Constants.TwoMB, cancellationToken);
        }

        public async Task<object?> Deserialize(Stream source, Type type, int decompressedSizeHint = Constants.TwoMB, CancellationToken cancellationToken = default)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // Reading Length needs a seekable stream; an empty source deserializes to null without
            // touching Brotli.
            if (source.Length == 0)
                return null;

            using MemoryStream decompressedStream = new(decompressedSizeHint);
            // The whole payload is decompressed into memory first; decompressedSizeHint only sets
            // the starting capacity, which grows if exceeded.
            await BrotliDecompressToStream(source, decompressedStream, cancellationToken).ConfigureAwait(false);

            // GetBuffer hands over the backing array without a copy, and the deserializer reads
            // one value from its start.
            var result = MessagePackSerializer.Deserialize(
                type,
                decompressedStream.GetBuffer(),
                _messagePackSerializerOptions,
                cancellationToken);
            
            await decompressedStream.FlushAsync(cancellationToken).ConfigureAwait(false);
            
            return result;
        }

        /// <inheritdoc />
        public override Task Serialize(
            object instance,
            Stream destination,
            SerializerCompressionLevel compressionLevel,
            CancellationToken cancellationToken = default)
        {
            return Serialize(instance, destination, compressionLevel, _defaultPipeOptions, cancellationToken);
        }

        /// <inheritdoc />
        public Task Serialize(object instance, Stream destination, PipeOptions pipeOptions, CancellationToken cancellationToken = default)
        {
            return Serialize(instance, destination, SerializerCompressionLevel.Default, pipeOptions, cancellationToken);
        }

        /// <inheritdoc />
        public Task Serialize(object instance, Stream destination, SerializerCompressionLevel compressionLevel, PipeOptions pipeOptions, CancellationToken cancellationToken = default)
        {
            if (instance == null)
                throw new ArgumentNullException(nameof(instance));

            if (destination == null)
                throw new ArgumentNullException(nameof(destination));

            // A null pipeOptions falls back to the options given at construction.
            var pipe = new Pipe(pipeOptions ?? _defaultPipeOptions);

            // The compressing reader is started first because SerializeToPipe runs synchronously
            // and its flushes block once the pipe passes its pause threshold; with no reader
            // already waiting, a large object would stall.
            var brotliCompressTask = BrotliCompressToStream(pipe, destination, compressionLevel, cancellationToken);
            var serialize = SerializeToPipe(instance, pipe, cancellationToken);

            // The returned task completes when both sides do and faults if either side faults.
            return Task.WhenAll(brotliCompressTask, serialize);
        }

        public async Task ConvertFromJson(string json, Stream destination, CancellationToken cancellationToken = default)
        {
            if (json == null)
                throw new ArgumentNullException(nameof(json));

            // The JSON becomes uncompressed MessagePack bytes in memory, which are then compressed
            // at the default level.
            var data = MessagePackSerializer.ConvertFromJson(json, _messagePackSerializerOptions, cancellationToken);

            using MemoryStream source = new(data);
            await BrotliCompressToStream(source, destination, SerializerCompressionLevel.Default, cancellationToken)
                .ConfigureAwait(false);
        }

        public async Task ConvertFromJson(Stream source, Stream destination, CancellationToken cancellationToken = default)
        {
            if (destination == null)
                throw new ArgumentNullException(nameof(destination));

            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // An empty source leaves destination untouched.
            if (source.Length == 0)
                return;

            using StreamReader reader = new(source, new UTF8Encoding(false), true, 1024, true);
            // The reader decodes UTF-8 unless a byte order mark says otherwise and leaves source
            // open; the whole JSON text is read into one string.
            var json = await reader.ReadToEndAsync().ConfigureAwait(false);
            await ConvertFromJson(json, destination, cancellationToken).ConfigureAwait(false);
        }

        public async Task<string> ConvertToJsonForDebug(Stream source, CancellationToken cancellationToken = default)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // An empty source returns null despite the string return type.
            if (source.Length == 0)
                return null!;

            var pipe = new Pipe(_defaultPipeOptions);

            // Both tasks run concurrently: the decompressor's writes wait once the pipe passes its
            // pause threshold, and only the JSON reader draining it lets them continue.
            var convertToJsonTask = ConvertToJsonFromPipe(pipe, cancellationToken);
            var decompressTask = BrotliDecompressToPipe(source, pipe, cancellationToken);

            await Task.WhenAll(decompressTask, convertToJsonTask).ConfigureAwait(false);

            return convertToJsonTask.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Copies everything written to the pipe through a Brotli compressor into destination,
        /// which stays open for the caller.
        /// </summary>
        private static async Task BrotliCompressToStream(
            Pipe source,
            Stream destination,
            SerializerCompressionLevel compressionLevel,
            CancellationToken cancellationToken)
        {
            try
            {
                using BrotliStream brotliStream = new(
                    destination,
                    CompressionMode.Compress,
                    leaveOpen: true);

                // Translates SerializerCompressionLevel into a Brotli quality through the
                // AsBrotliQuality extension.
                brotliStream.SetQuality(compressionLevel.AsBrotliQuality());

                await source.Reader.CopyToAsync(brotliStream, cancellationToken).ConfigureAwait(false);
                // Flushing pushes compressed bytes still held in the Brotli stream out to
                // destination.
                await brotliStream.FlushAsync(cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                // Completing the reader even on failure releases a writer blocked on a flush, so
                // the serializing task ends instead of waiting forever.
                await source.Reader.CompleteAsync().ConfigureAwait(false);
            }
        }

        private static async Task BrotliCompressToStream(
            Stream source,
            Stream destination,
            SerializerCompressionLevel compressionLevel,
            CancellationToken cancellationToken)
        {
            using BrotliStream brotliStream = new(
                destination,
                CompressionMode.Compress,
                leaveOpen: true);

            brotliStream.SetQuality(compressionLevel.AsBrotliQuality());

            await source.CopyToAsync(brotliStream, cancellationToken).ConfigureAwait(false);
            await brotliStream.FlushAsync(cancellationToken).ConfigureAwait(false);
        }

        private static async Task BrotliDecompressToStream(
            Stream source,
            Stream destination,
            CancellationToken cancellationToken)
        {
            using BrotliStream brotliStream =
                new(source, CompressionMode.Decompress, leaveOpen: true);

            await brotliStream.CopyToAsync(destination, cancellationToken).ConfigureAwait(false);
            await brotliStream.FlushAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Feeds the decompressed bytes of source into the pipe's writer in segment order,
        /// completing the writer when done or on failure.
        /// </summary>
        private static async Task BrotliDecompressToPipe(
            Stream source,
            Pipe destination,
            CancellationToken cancellationToken)
        {
            PipeReader? pipeReader = null;

            try
            {
                using BrotliStream brotliStream =
                    new(source, CompressionMode.Decompress, leaveOpen: true);

                // Wrapping the Brotli stream in a PipeReader lets it be read in buffered segments.
                pipeReader = PipeReader.Create(brotliStream);

                while (true)
                {
                    var readResult = await pipeReader.ReadAsync(cancellationToken).ConfigureAwait(false);
                    if (readResult.IsCanceled)
                        break;

                    var buffer = readResult.Buffer;

                    foreach (var chunk in buffer)
                    {
                        // WriteAsync also flushes, so it waits while the pipe is above its pause
                        // threshold.
                        await destination.Writer.WriteAsync(chunk, cancellationToken).ConfigureAwait(false);
                    }

                    // Marking the whole buffer consumed makes the next ReadAsync wait for fresh
                    // data rather than return the same bytes.
                    pipeReader.AdvanceTo(buffer.End);

                    // IsCompleted is checked after the copy so the final segment is still written.
                    if (readResult.IsCompleted)
                        break;
                }

                await destination.Writer.FlushAsync(cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                if (pipeReader != null)
                    await pipeReader.CompleteAsync().ConfigureAwait(false);

                // Completing the writer is what ends the JSON reader's loop; without it
                // ConvertToJsonFromPipe would keep waiting for data.
                await destination.Writer.CompleteAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Serializes the object by its runtime type into the pipe synchronously, on the calling
        /// thread, before the first await.
        /// </summary>
        private async Task SerializeToPipe(object source, Pipe destination, CancellationToken cancellationToken = default)
        {
            try
            {
                BufferedPipeWriter bufferWriterAdapter = new(destination.Writer);

                MessagePackSerializer.Serialize(
                    source.GetType(),
                    bufferWriterAdapter,
                    source,
                    _messagePackSerializerOptions,
                    cancellationToken);
            }
            finally
            {
                // Completing the writer, even when serialization throws, lets the compressing
                // task's copy loop finish.
                await destination.Writer.CompleteAsync().ConfigureAwait(false);
            }
        }

        private async Task<object> DeserializeFromPipe(Pipe source, Type type, CancellationToken cancellationToken)
        {
            List<byte> bytes = new();

            try
            {
                while (true)
                {
                    var readResult = await source.Reader.ReadAsync(cancellationToken).ConfigureAwait(false);

                    if (readResult.IsCanceled)
                        break;

                    bytes.AddRange(readResult.Buffer.ToArray());
                    source.Reader.AdvanceTo(readResult.Buffer.End);

                    if (readResult.IsCompleted)
                        break;
                }
            }
            finally
            {
                await source.Reader.CompleteAsync().ConfigureAwait(false);
            }

            return MessagePackSerializer.Deserialize(type, bytes.ToArray(), _messagePackSerializerOptions, cancellationToken);
        }

        /// <summary>
        /// Reads decompressed MessagePack from the pipe and appends JSON text, keeping bytes that
        /// fail to convert so they are retried with the next read. For example, if a value arrives
        /// as 3 bytes then 5, the first attempt fails and keeps the 3 bytes, and the second
        /// converts all 8 together.
        /// </summary>
        private async Task<string> ConvertToJsonFromPipe(Pipe source, CancellationToken cancellationToken)
        {
            var json = string.Empty;
            // Holds an error until the reader is completed, so it is rethrown only after the pipe
            // is released.
            Exception exception = null!;
            // Bytes from earlier reads that could not yet be converted; empty when nothing is
            // pending.
            var bytes = Array.Empty<byte>();

            try
            {
                while (true)
                {
                    var readResult = await source.Reader.ReadAsync(cancellationToken).ConfigureAwait(false);

                    if (readResult.IsCanceled)
                        break;

                    var buffer = readResult.Buffer;

                    // Pending bytes are prefixed to the new data and conversion reruns over the
                    // combined array.
                    if (bytes.Length > 0)
                    {
                        bytes = bytes.Concat(buffer.ToArray()).ToArray();
                        buffer = new ReadOnlySequence<byte>(bytes);
                    }

                    try
                    {
                        // attempt convert to json all available bytes 
                        json += MessagePackSerializer.ConvertToJson(
                            ref buffer,
                            _messagePackSerializerOptions,
                            cancellationToken);

                        bytes = Array.Empty<byte>();
                    }
                    catch (Exception)
                    {
                        // Once no more data can arrive, a failed conversion is a real error.
                        if (readResult.IsCompleted)
                            throw;

                        // incomplete message, keep the bytes for the next read
                        if (bytes.Length == 0)
                            bytes = readResult.Buffer.ToArray();
                    }

                    // Everything is marked consumed, since any unconverted bytes are already saved
                    // in bytes.
                    source.Reader.AdvanceTo(readResult.Buffer.End);

                    if (readResult.IsCompleted)
                        break;
                }
            }
            catch (Exception e)
            {
                exception = e;
            }

            // The reader is completed before any rethrow so the decompressing writer is released.
            await source.Reader.CompleteAsync().ConfigureAwait(false);

            if (exception != null)
            {
                ExceptionDispatchInfo.Capture(exception).Throw();
            }

            return json;
        }
    }
}
