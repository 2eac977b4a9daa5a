using System.Collections.Generic;

namespace Nortavik.Messaging
{
	/// <summary>
	/// Provides a mechanism for tracking the trail or path (steps) a message has traveled through a system.
	/// </summary>
	public interface IMessageTrail
	{
		/// <summary>
		/// Gets or sets the <see cref="ICommandMessage"/> or <see cref="IEventMessage"/> trail. Each step represents the message flow
		/// in which a specific event was raised.
		/// </summary>
		/// <value>
		/// List of steps recorded by a service specific to an instance of <see cref="ICommandMessage"/> or <see cref="IEventMessage"/>.
		/// </value>
		List<string> TrailSteps { get; set; }
	}
}
