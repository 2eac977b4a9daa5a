/*
 * Configures the Brotli MessagePack serializer with InteropStandardResolver, so DateTime values
 * use string formatters and other types fall back to StandardResolver.
 */
using System.IO.Pipelines;
using Nortavik.Serialization.MessagePack.Resolvers;
using MessagePack;

namespace Nortavik.Serialization.MessagePack.Internals
{
    internal class MessagePackInteropCompressionSerializer : MessagePackCompressionSerializerBase, IMessagePackInteropCompressionSerializer
    {
        public MessagePackInteropCompressionSerializer(PipeOptions defaultPipeOptions)
            : base(defaultPipeOptions, MessagePackSerializerOptions.Standard.WithResolver(InteropStandardResolver.Instance))
        { }
    }
}
