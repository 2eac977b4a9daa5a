/*
 * Holds a correlation id and trail steps apart from any message. Build them with Create, then
 * stamp them onto a new message through Create<TMessage>.
 */
using System;
using System.Collections.Generic;

namespace Nortavik.Messaging
{
	/// <summary>
	/// Carries the correlation identifier and trail of a message.
	/// </summary>
	public class MessageProperties : IMessage, IMessageTrail
	{
		public MessageProperties()
		{
		}

		[Obsolete("Deprecated. Instead, use static Create(string,Enum).")]
		public MessageProperties(string correlationId)
		{
			CorrelationId = correlationId;
		}

		/// <summary>
		/// A null flowId leaves TrailSteps null. Otherwise AddTrailStep formats the step through
		/// the MessageTrailContextAttribute on the enum's assembly, and it skips its same-assembly
		/// check for this type.
		/// </summary>
		public static MessageProperties Create(string correlationId, Enum flowId = null)
		{
			MessageProperties properties = new MessageProperties
			{
				CorrelationId = correlationId
			};

			if (flowId != null)
			{
				properties.AddTrailStep(flowId);
			}

			return properties;
		}

		public string CorrelationId { get; set; }

		public List<string> TrailSteps { get; set; }

		public TMessage Create<TMessage>() where TMessage : class, IMessage, IMessageTrail, new()
		{
			TMessage message = new TMessage
			{
				CorrelationId = CorrelationId
			};

			// The list is copied, so steps later added to the new message leave this instance
			// unchanged. A null trail stays null.
			if (TrailSteps != null)
			{
				message.TrailSteps = new List<string>();
				message.TrailSteps.AddRange(TrailSteps);
			}

			return message;
		}
	}
}
