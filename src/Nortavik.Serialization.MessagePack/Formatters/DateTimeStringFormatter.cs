/*
 * Reads a DateTime that may arrive either as a MessagePack timestamp or as a text string, but
 * always writes it with the library's standard DateTimeFormatter.
 */
using System;
using MessagePack;
using MessagePack.Formatters;

namespace Nortavik.Serialization.MessagePack.Formatters;

public sealed class DateTimeStringFormatter : IMessagePackFormatter<DateTime>
{
    public static readonly DateTimeStringFormatter Instance = new();

    private DateTimeStringFormatter()
    {
    }

    public void Serialize(
        ref MessagePackWriter writer,
        DateTime value,
        MessagePackSerializerOptions options)
    {
        DateTimeFormatter.Instance.Serialize(
            ref writer,
            value,
            options);
    }

    public DateTime Deserialize(
        ref MessagePackReader reader,
        MessagePackSerializerOptions options)
    {
        if (reader.NextMessagePackType != MessagePackType.String)
        {
            return DateTimeFormatter.Instance.Deserialize(
                ref reader,
                options);
        }
        
        // The depth is increased before the read and restored afterwards, keeping nesting-limit
        // tracking balanced for callers.
        options.Security.DepthStep(ref reader);
            
        var dateTimeString = reader.ReadString();
            
        reader.Depth--;
            
        // Parsing uses the current culture, and an unspecified kind is treated as local time
        // before conversion, so "2020-01-01 10:00" on a UTC+2 machine becomes 08:00 UTC.
        return DateTime.Parse(dateTimeString).ToUniversalTime();
    }
}
