using System;
using Nortavik.Serialization.MessagePack.Formatters;
using MessagePack;
using MessagePack.Formatters;
using MessagePack.Resolvers;

namespace Nortavik.Serialization.MessagePack.Resolvers
{
    /// <summary>
    /// Interop Standard resolver for the MessagePack serializer, which writes
    /// dates of the object as strings.
    /// </summary>
    public class InteropStandardResolver : IFormatterResolver
    {
        /// <summary>
        /// These are the fallback resolvers, asked in order for any type without a date override.
        /// </summary>
        private static readonly IFormatterResolver[] Resolvers;

        /// <summary>
        /// Gets a singleton instance of this class.
        /// </summary>
        public static readonly IFormatterResolver Instance;

        private InteropStandardResolver()
        {
        }

        /// <summary>
        /// Gets an <see cref="IMessagePackFormatter" /> instance that can serialize/deserialize the given type object.
        /// </summary>
        /// <typeparam name="T">The type to format or parse.</typeparam>
        /// <returns>An instance of <see cref="IMessagePackFormatter{T}" />.</returns>
        public IMessagePackFormatter<T>? GetFormatter<T>()
        {
            // Cache<T> resolves the formatter once per T on first request; later calls read the
            // stored field.
            return Cache<T>.Formatter;
        }

        /// <summary>
        /// Cache&lt;T&gt; reads Resolvers, which makes this constructor run before any lookup uses
        /// the array.
        /// </summary>
        static InteropStandardResolver()
        {
            Instance = new InteropStandardResolver();
            Resolvers = new[] {StandardResolver.Instance};
        }

        private static class Cache<T>
        {
            public static readonly IMessagePackFormatter<T>? Formatter;

            static Cache()
            {
                // The date checks come before the fallback so they override StandardResolver. Only
                // the exact types match: List<DateTime> falls through to StandardResolver and gets
                // its formatters.
                if (typeof(T) == typeof(DateTime))
                {
                    Formatter = (IMessagePackFormatter<T>)(object) DateTimeStringFormatter.Instance;
                    return;
                }


                if (typeof(T) == typeof(DateTime?))
                {
                    Formatter = (IMessagePackFormatter<T>)(object) NullableDateTimeStringFormatter.Instance;
                    return;
                }

                if (typeof(T) == typeof(DateTime[]))
                {
                    Formatter = (IMessagePackFormatter<T>)(object) DateTimeStringArrayFormatter.Instance;
                    return;
                }

                // iterate all resolvers
                foreach (var t in Resolvers)
                {
                    var f = t.GetFormatter<T>();
                    if (f != null)
                    {
                        Formatter = f;
                        return;
                    }
                }
            }
        }
    }
}
