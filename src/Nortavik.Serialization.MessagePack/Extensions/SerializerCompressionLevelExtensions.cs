/*
 * Maps each named SerializerCompressionLevel to a Brotli quality number on its 0 to 11 scale,
 * running from 1 (fastest) through 6 to 11 (smallest output).
 */
using System;

namespace Nortavik.Serialization.MessagePack.Extensions;

public static class SerializerCompressionLevelExtensions
{
    public static uint AsBrotliQuality(this SerializerCompressionLevel level)
    {
        return level switch
        {
            SerializerCompressionLevel.FastestSpeed => 1,
            SerializerCompressionLevel.HighestCompression => 11,
            SerializerCompressionLevel.Default => 6,
            _ => throw new NotImplementedException(
                $"{nameof(SerializerCompressionLevel)}: {level} is not yet implemented in the {nameof(AsBrotliQuality)}() method.")
        };
    }
}
