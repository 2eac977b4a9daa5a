using System;
using System.Collections.Generic;

namespace Nortavik.Messaging
{
	/// <summary>
	/// Base for events. Its static GetEventType goes through the shared provider, so it caches per
	/// type and agrees with the extension method.
	/// </summary>
	public abstract class EventMessage : IEventMessage, IMessageTrail
	{
		public string CorrelationId { get; set; }

		public List<string> TrailSteps { get; set; }

		public override string ToString() => GetType().Name + ":" + CorrelationId;

		/// <summary>
		/// Gets the event type of a given <see cref="Type"/>.
		/// </summary>
		/// <param name="messageType">The <see cref="Type"/> to obtain the event type for.</param>
		/// <returns>Event type.</returns>
		/// <exception cref="ArgumentNullException">messageType is null.</exception>
		public static string GetEventType(Type messageType) => EventMessageMetadataProvider.Shared.GetEventType(messageType);
	}
}
