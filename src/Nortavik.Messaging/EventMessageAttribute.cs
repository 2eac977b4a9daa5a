using System;

namespace Nortavik.Messaging
{
	/// <summary>
	/// Supplies codified information regarding a class deriving from <see cref="EventMessage"/> and <see cref="FailedEventMessageBase"/>.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Derived classes supplying a ~EventMessageAttribute~ _always_ take precedence over any tagging attributes applied to the
	/// assembly containing the type. See <see cref="EventMessagesAttribute"/>.
	/// </para>
	/// </remarks>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class EventMessageAttribute : Attribute
	{
		/// <summary>
		/// Gets or sets the event type.
		/// </summary>
		/// <value>Event type.</value>
		/// <remarks>
		/// In most cases, one should derive from an immediate parent, either <see cref="EventMessage"/> or
		/// <see cref="FailedEventMessageBase"/>.
		/// </remarks>
		/// <example>
		/// <para>
		/// Sample metadata for an event named `CustomerAdded`, belonging to the `Sales` domain as either a direct descendent from
		/// ~EventMessage~ or indirectly from ~FailedEventMessageBase~.
		/// </para>
		/// <code>
		/// <![CDATA[
		/// // Straight Up
		///
		/// using System;
		/// using Nortavik.Messaging;
		///
		/// namespace Sales.Messages
		/// {
		///	    // Direct from EventMessage
		///		[EventMessage(EventType = "Sales.Messages.CustomerAdded")]
		///		public class CustomerAdded : EventMessage
		///		{
		///         // ...
		///		}
		///
		///		// Indirectly from FailedEventMessageBase
		///		[EventMessage(EventType = "Sales.Messages.CustomerAddedFailed")]
		///		public class CustomerAddedFailed : FailedEventMessageBase
		///		{
		///         // ...
		///		}
		/// }
		///
		/// // Or Using the Sales.Messages Assembly Metadata
		///
		/// using System;
		/// using Nortavik.Messaging;
		///
		/// [assembly: EventMessages(EventTypePrefix = "Sales.Messages")]
		///
		/// namespace Sales.Messages
		/// {
		///	    // Direct from EventMessage
		///		public class CustomerAdded : EventMessage
		///		{
		///         // ...
		///		}
		///
		///		// Indirectly from FailedEventMessageBase
		///		public class CustomerAddedFailed : FailedEventMessageBase
		///		{
		///         // ...
		///		}
		/// }
		///
		/// ]]>
		/// </code>
		/// </example>
		public string EventType { get; set; }
	}
}
