/*
 * Resolves the event type string for each IEventMessage type and caches it, through one lazily
 * created shared instance. GetEventType validates the type and then memoizes DetermineEventType
 * per type in a concurrent dictionary, so the attribute lookups normally run once per type. Under
 * a race, GetOrAdd may run the factory more than once. A class-level EventMessageAttribute wins.
 * Failing that, the assembly's EventMessagesAttribute prefix is joined to the type's simple name.
 * Failing both, the simple name alone is used.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Text;

namespace Nortavik.Messaging
{
    internal class EventMessageMetadataProvider
    {
        public static EventMessageMetadataProvider Shared => LazyInstance.Value;

        public string GetEventType(Type messageType)
        {
            Validate(messageType);
            return _eventTypesByMessageType.GetOrAdd(messageType, DetermineEventType);
        }

        private static void Validate(Type messageType)
        {
            if (messageType == null)
            {
                throw new ArgumentNullException(nameof(messageType));
            }

            if (!typeof(IEventMessage).IsAssignableFrom(messageType))
            {
                throw new ArgumentOutOfRangeException(nameof(messageType), messageType, $"Value does not derive from {nameof(IEventMessage)}");
            }
        }
        /// <summary>
        /// Entries are never removed, so each type's result holds for the life of the process.
        /// </summary>
        private readonly ConcurrentDictionary<Type, string> _eventTypesByMessageType = new ConcurrentDictionary<Type, string>();

        private static readonly Lazy<EventMessageMetadataProvider> LazyInstance = new Lazy<EventMessageMetadataProvider>(() => new EventMessageMetadataProvider());

        private static string DetermineEventType(Type messageType)
        {
            EventMessageAttribute eventMessageAttribute = messageType.GetCustomAttribute<EventMessageAttribute>();

            // If a derived event message type supplies a custom event type, always use that
            if (!string.IsNullOrWhiteSpace(eventMessageAttribute?.EventType))
            {
                // Sales.Messages.CustomerAdded
                return eventMessageAttribute.EventType;
            }

            // Otherwise check the message's assembly for metadata
            EventMessagesAttribute eventMessagesAttribute = messageType.Assembly.GetCustomAttribute<EventMessagesAttribute>();

            // A whitespace-only prefix counts as absent, as does a whitespace-only EventType
            // above.
            if (!string.IsNullOrWhiteSpace(eventMessagesAttribute?.EventTypePrefix))
            {
                StringBuilder eventTypeBuilder = new StringBuilder(eventMessagesAttribute.EventTypePrefix);

                // A dot is added only when the prefix lacks one, so "Sales.Messages" and
                // "Sales.Messages." both yield "Sales.Messages.CustomerAdded".
                if (!eventMessagesAttribute.EventTypePrefix.EndsWith(".", StringComparison.InvariantCulture))
                {
                    eventTypeBuilder.Append('.');
                }

                eventTypeBuilder.Append(messageType.Name);

                return eventTypeBuilder.ToString();
            }

            // Falls back to the simple name without a namespace, e.g. "CustomerAdded".
            return messageType.Name;
        }
    }
}
