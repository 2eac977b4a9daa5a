using System;

namespace Nortavik.Messaging
{
	/// <summary>
	/// Provides event message bookkeeping extensions.
	/// </summary>
	public static class EventMessageExtensions
	{
		/// <summary>
		/// Gets the event type of the specified event message.
		/// </summary>
		/// <param name="eventMessage">The event message to obtain the event type for.</param>
		/// <returns>Event type.</returns>
		public static string GetEventType(this IEventMessage eventMessage)
		{
			if (eventMessage == null)
			{
				throw new ArgumentNullException(nameof(eventMessage));
			}

			// Uses the runtime type, not the declared interface, so the concrete class's own
			// attribute or name decides the result.
			return EventMessageMetadataProvider.Shared.GetEventType(eventMessage.GetType());
		}
	}
}
