/*
 * Formats DateTime arrays through one shared instance. Writing is handed to the library's
 * DateTimeArrayFormatter, while reading takes a MessagePack array and parses each element with
 * DateTimeStringFormatter.
 */
using System;
using MessagePack;
using MessagePack.Formatters;

namespace Nortavik.Serialization.MessagePack.Formatters
{
    public sealed class DateTimeStringArrayFormatter : IMessagePackFormatter<DateTime[]?>
    {
        public static readonly DateTimeStringArrayFormatter Instance = new();

        private DateTimeStringArrayFormatter() { }

        public void Serialize(ref MessagePackWriter writer, DateTime[]? value, MessagePackSerializerOptions options)
        {
            DateTimeArrayFormatter.Instance.Serialize(ref writer, value, options);
        }

        public DateTime[]? Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            // Nil gives null, and a zero count below gives the shared empty array, so only a
            // positive count allocates.
            if (reader.TryReadNil())
                return null;

            var count = reader.ReadArrayHeader();
            if (count == 0)
                return Array.Empty<DateTime>();

            var array = new DateTime[count];
            // Elements are read in order from the same reader, each consuming exactly its own
            // bytes.
            for (var i = 0; i < array.Length; i++)
            {
                array[i] = DateTimeStringFormatter.Instance.Deserialize(ref reader, options);
            }

            return array;
        }
    }
}
