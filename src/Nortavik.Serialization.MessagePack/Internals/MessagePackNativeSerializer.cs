/*
 * Uncompressed MessagePack serializer bound to StaticCompositeResolver, whose resolvers
 * AddMessagePackSerializers registers before creating this serializer.
 */
using MessagePack;
using MessagePack.Resolvers;

namespace Nortavik.Serialization.MessagePack.Internals
{
    internal class MessagePackNativeSerializer : MessagePackSerializerBase, IMessagePackNativeSerializer
    {
        public MessagePackNativeSerializer()
            : base(MessagePackSerializerOptions.Standard.WithResolver(StaticCompositeResolver.Instance))
        { }
    }
}
