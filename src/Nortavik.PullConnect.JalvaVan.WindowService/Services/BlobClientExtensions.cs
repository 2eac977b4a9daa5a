/*
 * Extension methods that serialize an object straight into a block blob through a write stream.
 * One overload writes JSON with Newtonsoft under a fixed UTF-8 JSON content type; the other passes
 * the stream to an ICompressionSerializer and takes the content encoding and media type from it.
 * Both throw ArgumentNullException for a null client or serializer before the blob is opened.
 */
using Azure.Storage.Blobs.Models;
using Azure.Storage.Blobs.Specialized;
using Nortavik.Serialization;
using Newtonsoft.Json;

namespace Nortavik.PullConnect.JalvaVan.WindowService.Services;

public static class BlobClientExtensions
{
    public static async Task UploadUsing(this BlockBlobClient client, JsonSerializer serializer, object instance, CancellationToken cancellationToken)
    {
        if (client is null)
        {
            throw new ArgumentNullException(nameof(client));
        }

        if (serializer is null)
        {
            throw new ArgumentNullException(nameof(serializer));
        }

        var options = new BlockBlobOpenWriteOptions
        {
            HttpHeaders = new()
            {
                // ReSharper disable once StringLiteralTypo
                ContentType = "application/json; charset=utf-8"
            }
        };

        // The true argument overwrites any existing blob content.
        await using var outputStream = await client.OpenWriteAsync(true, options, cancellationToken).ConfigureAwait(false);
        // UTF8Encoding(false) leaves out the byte order mark, so the blob starts directly with the
        // JSON text.
        await using var textWriter = new StreamWriter(outputStream, new System.Text.UTF8Encoding(false));
        using var jsonStreamWriter = new JsonTextWriter(textWriter);

        // The serializer writes to the StreamWriter; the flushes below then push buffered text
        // from the JSON writer, through the StreamWriter, into the blob stream, innermost first so
        // nothing stays buffered.
        serializer.Serialize(textWriter, instance);
        // ReSharper disable once MethodHasAsyncOverloadWithCancellation
        await jsonStreamWriter.FlushAsync(cancellationToken).ConfigureAwait(false);
        await textWriter.FlushAsync().ConfigureAwait(false);
        await outputStream.FlushAsync(cancellationToken).ConfigureAwait(false);
    }


    public static async Task UploadUsing(this BlockBlobClient client, ICompressionSerializer serializer, object instance, CancellationToken cancellationToken = default)
    {
        if (client is null)
        {
            throw new ArgumentNullException(nameof(client));
        }

        if (serializer is null)
        {
            throw new ArgumentNullException(nameof(serializer));
        }

        // Headers come from the serializer so the Content-Encoding matches whatever compression it
        // applies to the bytes.
        var options = new BlockBlobOpenWriteOptions
        {
            HttpHeaders = new()
            {
                ContentEncoding = serializer.Encoding,
                ContentType = serializer.MediaType
            }
        };

        await using var outputStream = await client.OpenWriteAsync(true, options, cancellationToken).ConfigureAwait(false);
        // The serializer writes directly to the blob stream, so there is no text buffer to flush
        // first.
        await serializer.Serialize(instance, outputStream, cancellationToken).ConfigureAwait(false);
        await outputStream.FlushAsync(cancellationToken).ConfigureAwait(false);
    }
}
