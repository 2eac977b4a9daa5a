/*
 * Shared literals for the MessagePack media type, Brotli encoding and file extensions, and buffer
 * sizes.
 */
namespace Nortavik.Serialization.MessagePack.Internals;

internal static class Constants
{
    internal const string MessagePackMediaType = "application/msgpack";

    internal const string MessagePackFileExtension = ".bin";

    internal const string BrotliEncoding = "br";

    internal const string BrotliFileExtension = ".br";

    /// <summary>
    /// 1024 × 1024 bytes, so TwoMB and FourMB double it each time.
    /// </summary>
    internal const int OneMB = 1048576;

    internal const int TwoMB = OneMB * 2;

    internal const int FourMB = TwoMB * 2;
}
