/*
 * Base for command messages, carrying a correlation id and a trail of steps; ToString gives
 * "TypeName:CorrelationId".
 */
using System.Collections.Generic;

namespace Nortavik.Messaging
{
	public abstract class CommandMessage : ICommandMessage, IMessageTrail
	{
		public string CorrelationId { get; set; }

		public List<string> TrailSteps { get; set; }

		public override string ToString() => GetType().Name + ":" + CorrelationId;
	}
}
