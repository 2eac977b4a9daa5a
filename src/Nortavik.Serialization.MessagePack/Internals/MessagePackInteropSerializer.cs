/*
 * Uncompressed MessagePack serializer using InteropStandardResolver, so dates go through string
 * formatters and other types through StandardResolver.
 */
using Nortavik.Serialization.MessagePack.Resolvers;
using MessagePack;

namespace Nortavik.Serialization.MessagePack.Internals
{
    internal class MessagePackInteropSerializer : MessagePackSerializerBase, IMessagePackInteropSerializer
    {
        public MessagePackInteropSerializer()
            : base(MessagePackSerializerOptions.Standard.WithResolver(InteropStandardResolver.Instance))
        { }
    }
}
