using System;
using MessagePack;
using MessagePack.Formatters;

namespace Nortavik.Serialization.MessagePack.Formatters;

public sealed class NullableDateTimeStringFormatter : IMessagePackFormatter<DateTime?>
{
    public static readonly NullableDateTimeStringFormatter Instance = new();

    private NullableDateTimeStringFormatter()
    {
    }

    public void Serialize(
        ref MessagePackWriter writer,
        DateTime? value,
        MessagePackSerializerOptions options)
    {
        NullableDateTimeFormatter.Instance.Serialize(
            ref writer,
            value,
            options);
    }

    public DateTime? Deserialize(
        ref MessagePackReader reader,
        MessagePackSerializerOptions options)
    {
        if (reader.NextMessagePackType != MessagePackType.String)
        {
            // Non-string input, including nil, is handled by the library's nullable formatter.
            return NullableDateTimeFormatter.Instance.Deserialize(
                ref reader,
                options);
        }
        
        if (reader.TryReadNil())
        {
            return null;
        }
            
        // Reuses the non-nullable formatter so parsing, depth tracking and conversion to UTC match
        // it.
        return DateTimeStringFormatter.Instance.Deserialize(
            ref reader,
            options);
    }
}
