using System.IO.Pipelines;
using MessagePack;
using MessagePack.Resolvers;

namespace Nortavik.Serialization.MessagePack.Internals
{
    /// <summary>
    /// This class uses the returned object from a given/requested configuration. To simplify the
    /// registration and retrieval, this class relies on the static composite resolver document in
    /// the MessagePack.NET library: https://messagepack-csharp.github.io/messagepack-csharp/configuration/resolver.html#embed-global-configuration<br />
    /// This library will configure the static composite resolver with the following object resolvers:<br />
    /// - NativeDateTimeResolver<br />
    /// - NativeGuidResolver<br />
    /// - NativeDecimalResolver<br />
    /// - TypelessObjectResolver<br />
    /// - ContractlessStandardResolver
    /// </summary>
    internal class MessagePackNativeCompressionSerializer : MessagePackCompressionSerializerBase,
        IMessagePackNativeCompressionSerializer
    {
        /// <summary>
        /// StaticCompositeResolver.Instance is one shared instance for the whole process, so this
        /// serializer's output depends on which resolvers were registered on that instance.
        /// </summary>
        public MessagePackNativeCompressionSerializer(PipeOptions defaultPipeOptions)
            : base(defaultPipeOptions, MessagePackSerializerOptions.Standard.WithResolver(StaticCompositeResolver.Instance))
        { }
    }
}
