using System;

namespace Nortavik.Messaging
{
	/// <summary>
	/// Supplies codified information regarding an assembly containing types deriving from <see cref="EventMessage"/> and
	/// <see cref="FailedEventMessageBase"/>.
	/// </summary>
	/// <example>
	/// <para>
	/// Sample metadata for an event named `CustomerAdded`, belonging to the `Sales` domain as either a direct descendent from
	/// ~EventMessage~ or indirectly from ~FailedEventMessageBase~.
	/// </para>
	/// <code>
	/// <![CDATA[
	/// using System;
	/// using Nortavik.Messaging;
	///
	/// [assembly: EventMessages(EventTypePrefix = "Sales.Messages")]
	///
	/// namespace Sales.Messages
	/// {
	///	    // Direct from EventMessage
	///		[EventMessage]
	///		public class CustomerAdded : EventMessage
	///		{
	///         // -> Event Type: Sales.Messages.CustomerAdded
	///		}
	///
	///		// Indirectly from FailedEventMessageBase
	///		[EventMessage]
	///		public class CustomerAddedFailed : FailedEventMessageBase
	///		{
	///         // -> Event Type: Sales.Messages.CustomerAddedFailed
	///		}
	/// }
	/// ]]>
	/// </code>
	/// </example>
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class EventMessagesAttribute : Attribute
	{
		/// <summary>
		/// Gets or sets the event type prefix for classes in this assembly.
		/// </summary>
		/// <value>
		/// String by which to prefix event message classes' names, providing their fully-qualified event
		/// type.
		/// </value>
		/// <remarks>
		/// <para>
		/// In most cases, one should derive from an immediate parent, either <see cref="EventMessage"/> or
		/// <see cref="FailedEventMessageBase"/>.
		/// </para>
		/// <para>
		/// The default is algorithmic.
		/// </para>
		/// </remarks>
		/// <example>
		/// <para>
		/// Sample metadata for an event named `CustomerAdded`, belonging to the `Sales` domain as either a direct descendent from
		/// ~EventMessage~ or indirectly from ~FailedEventMessageBase~.
		/// </para>
		/// <code>
		/// <![CDATA[
		/// using System;
		/// using Nortavik.Messaging;
		///
		/// [assembly: EventMessages(EventTypePrefix = "Sales.Messages")]
		///
		/// namespace Sales.Messages
		/// {
		///	    // Direct from EventMessage
		///		[EventMessage]
		///		public class CustomerAdded : EventMessage
		///		{
		///         // -> Event Type: Sales.Messages.CustomerAdded
		///		}
		///
		///		// Indirectly from FailedEventMessageBase
		///		[EventMessage]
		///		public class CustomerAddedFailed : FailedEventMessageBase
		///		{
		///         // -> Event Type: Sales.Messages.CustomerAddedFailed
		///		}
		/// }
		/// ]]>
		/// </code>
		/// </example>
		public string EventTypePrefix { get; set; }
	}
}
