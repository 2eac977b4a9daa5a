namespace Nortavik.Messaging
{
	/// <summary>
	/// Defines failure message bookkeeping description members.
	/// </summary>
	/// <example>
	/// <para>
	/// Sample metadata for an event message failure named `CustomerAddedFailed,` belonging to the `Sales` domain.
	/// </para>
	/// <code>
	/// <![CDATA[
	/// using System;
	/// using Nortavik.Messaging;
	///
	/// namespace Sales.Messages
	/// {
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
	public interface IFailedEventMessage : IEventMessage
	{
		/// <summary>
		/// Gets or sets the identifier for the external activity initiating the event.
		/// </summary>
		/// <value>
		/// The identifier representing a collection of <see cref="IEventMessage">event messages</see>.
		/// </value>
		string ActivityId { get; set; }

		/// <summary>
		/// Gets or sets the name of the type of the design-based exception reported to be thrown during processing the
		/// <see cref="IEventMessage">event</see>.
		/// </summary>
		/// <value>
		/// Name of the design-based exception type causing processing of the event to fail.
		/// </value>
		string DataType { get; set; }

		/// <summary>
		/// Gets or sets the description of an error causing processing of the event to fail.
		/// </summary>
		/// <value>Error description.</value>
		object Data { get; set; }
	}
}
