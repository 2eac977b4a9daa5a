/*
 * Registers the four MessagePack serializers as singletons, after making sure the process-wide
 * StaticCompositeResolver has been given its resolvers once. The two compression serializers share
 * either the caller's PipeOptions or a default set, and the native serializers depend on that
 * resolver registration having run first.
 */
using System.IO.Pipelines;
using Nortavik.Serialization.MessagePack.Internals;
using MessagePack;
using MessagePack.Resolvers;
using Microsoft.Extensions.DependencyInjection;

namespace Nortavik.Serialization.MessagePack
{
    public static class ServiceCollectionExtensions
    {
        private static readonly object SyncLock = new();
        /// <summary>
        /// Checked outside and again inside the lock, so concurrent first calls register the
        /// resolvers only once.
        /// </summary>
        private static bool MessagePackStaticCompositeResolverInitialized = false;
        /// <summary>
        /// The serializing writer pauses once unread data reaches FourMB and resumes when it falls
        /// back under TwoMB; continuations skip any synchronization context.
        /// </summary>
        private static readonly PipeOptions DefaultPipeOptions = new(
            pauseWriterThreshold: Constants.FourMB,
            resumeWriterThreshold: Constants.TwoMB,
            useSynchronizationContext: false);

        public static IServiceCollection AddMessagePackSerializers(
            this IServiceCollection services,
            PipeOptions? pipeOptions = null)
        {
            // Runs before the serializers are created so StaticCompositeResolver is ready for the
            // native ones.
            ConfigureMessagePackNative();
            
            services.AddSingleton<IMessagePackNativeSerializer>(new MessagePackNativeSerializer());
            services.AddSingleton<IMessagePackInteropSerializer>(new MessagePackInteropSerializer());
            services.AddSingleton<IMessagePackNativeCompressionSerializer>(
                ConfigureMessagePackNativeCompressionSerializer(pipeOptions));
            services.AddSingleton<IMessagePackInteropCompressionSerializer>(
                ConfigureMessagePackInteropCompressionSerializer(pipeOptions));

            return services;
        }

        private static void ConfigureMessagePackNative()
        {
            if (MessagePackStaticCompositeResolverInitialized)
                return;

            lock (SyncLock)
            {
                if (MessagePackStaticCompositeResolverInitialized)
                    return;

                // StaticCompositeResolver asks these in order, so earlier resolvers win: native
                // DateTime, Guid and decimal handling comes before the typeless and contractless
                // fallbacks.
                StaticCompositeResolver.Instance.Register(
                    new IFormatterResolver[]
                    {
                        NativeDateTimeResolver.Instance, 
                        NativeGuidResolver.Instance, 
                        NativeDecimalResolver.Instance,
                        TypelessObjectResolver.Instance,
                        ContractlessStandardResolver.Instance
                    });

                MessagePackStaticCompositeResolverInitialized = true;
            }
        }

        private static MessagePackNativeCompressionSerializer ConfigureMessagePackNativeCompressionSerializer(
            PipeOptions? pipeOptions = null)
        {
            // A null pipeOptions falls back to the shared defaults.
            return new MessagePackNativeCompressionSerializer(pipeOptions ?? DefaultPipeOptions);
        }

        private static MessagePackInteropCompressionSerializer ConfigureMessagePackInteropCompressionSerializer(
            PipeOptions? pipeOptions = null)
        {
            return new MessagePackInteropCompressionSerializer(pipeOptions ?? DefaultPipeOptions);
        }
    }
}
