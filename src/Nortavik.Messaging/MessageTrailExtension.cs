using System;
using System.Collections.Generic;
using System.Linq;

namespace Nortavik.Messaging
{
	/// <summary>
	/// Provides <see cref="IMessageTrail"/> bookkeeping extensions.
	/// </summary>
	public static class MessageTrailExtension
	{
		/// <summary>
		/// Gets a slash-separated <see cref="string"/> representing the steps included in the message's flow.
		/// </summary>
		/// <param name="message">An instance of <see cref="IMessageTrail"/> whose flow will be returned.</param>
		/// <returns>
		/// An empty string if particular message instance has no trail steps recorded; otherwise, the
		/// concatenated steps in the particular message instance's flow.
		/// </returns>
		public static string GetTrailPath(this IMessageTrail message)
		{
			if (message == null)
			{
				throw new ArgumentNullException(nameof(message));
			}

			// Null and empty trails both give an empty string; steps "A" and "B" give "A/B".
			return message.TrailSteps == null || !message.TrailSteps.Any()
				? string.Empty
				: string.Join("/", message.TrailSteps);
		}

		/// <summary>
		/// Adds a new step representing the supplied <paramref name="flowId">message flow identifier</paramref> to the particular
		/// <paramref name="message">message's</paramref> flow.
		/// </summary>
		/// <param name="message">An instance of <see cref="IMessageTrail"/> bearing information regarding the flow in which
		/// a specific message appeared.</param>
		/// <param name="flowId">An enumerated type describing the message flow steps made known to a
		/// <see cref="MessageTrailContextAttribute"/>.</param>
		/// <exception cref="ArgumentNullException">
		/// message is null, -OR-
		/// flowId is null.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// Message instance derives from ~EventMessage~ and is not a ~MessageProperties~ class, but the assembly containing that message
		/// is not annotated with <see cref="MessageTrailContextAttribute"/> <see cref="Type">type</see> of data.
		/// </exception>
		public static void AddTrailStep(this IMessageTrail message, Enum flowId)
		{
			if (message == null)
			{
				throw new ArgumentNullException(nameof(message));
			}

			if (flowId == null)
			{
				throw new ArgumentNullException(nameof(flowId));
			}

			Type messageType = message.GetType();
			// The check below compares the enum's assembly with the message's. MessageProperties
			// is exempt, so it can carry steps from any flow.
			Type flowType = flowId.GetType();

			// NOTE: Only conditional on messageType != typeof(MessageProperties) because the type to format a step does not
			// necessarily derive from anything or know about the type. Since it's a developer job to ensure a flow enum
			// corresponds to the message type successfully, we're just checking that the assemblies are the same for now.
			if (flowType.Assembly != messageType.Assembly && messageType != typeof(MessageProperties))
			{
				// Cannot include the 'message' or 'flowId' parameter type values because they will be EventMessage and enum, respectively
				throw new InvalidOperationException($"Argument {nameof(message)} value of type '{messageType}' and {nameof(flowId)} value of type '{flowType}', " +
													$"are located in different assemblies. " +
													$"Unable to locate annotation of '{nameof(MessageTrailContextAttribute)}'. ");
			}

			// Formatting happens before the trail is created or changed, so if it throws the
			// message is left as it was.
			string trailstep = MessageTrailContextAttribute.FormatStep(flowId);

			if (message.TrailSteps == null)
			{
				message.TrailSteps = new List<string>(1); // Initialize trail to 1 since trail step count in a service is usually 1 - 3.
			}

			// Prevent duplicates
			if (message.TrailSteps.LastOrDefault() != trailstep)
			{
				// Only a repeat of the last step is dropped: adding A, B, A gives A/B/A, while A,
				// A gives A.
				message.TrailSteps.Add(trailstep);
			}
		}

		/// <summary>
		/// Determines whether the specified <paramref name="message">message's</paramref> flow contains the specified
		/// <paramref name="flowId">enumerated flow step</paramref>.
		/// </summary>
		/// <param name="message">An instance of <see cref="IMessageTrail"/> bearing information regarding the flow in which
		/// a specific message appeared.</param>
		/// <param name="flowId">An enumerated type describing the message flow steps.</param>
		/// <returns>True if the specified <paramref name="message">message's</paramref> flow contains the specified
		/// <paramref name="flowId">enumerated flow step</paramref>; otherwise false.</returns>
		public static bool HasTrailStep(this IMessageTrail message, Enum flowId)
		{
			if (message == null)
			{
				throw new ArgumentNullException(nameof(message));
			}

			if (flowId == null)
			{
				throw new ArgumentNullException(nameof(flowId));
			}

			// A null or empty trail returns false without formatting flowId.
			if (message.TrailSteps != null && message.TrailSteps.Any())
			{
				// Matches a step at any position, unlike TryGetCurrent, which reads only the last
				// one.
				string trailstep = MessageTrailContextAttribute.FormatStep(flowId);
				return message.TrailSteps.Contains(trailstep);
			}

			return false;
		}

		/// <summary>
		/// Attempts to retrieve the most recently added member of the specified <paramref name="message">message's</paramref>
		/// flow that was successfully parsed as an enumerated item member contained in type <typeparamref name="TFlow">TFlow</typeparamref>.
		/// </summary>
		/// <typeparam name="TFlow">
		/// <para>
		/// Enumeration containing members corresponding to allowable points in the message trail flow for an
		/// <see cref="MessageTrailContextAttribute.Name">assembly's trail context</see>.
		/// </para>
		/// </typeparam>
		/// <param name="message">An instance of <see cref="IMessageTrail"/> bearing information regarding the flow in which
		/// a specific message appeared.</param>
		/// <param name="flowId">When this method returns, contains an instance of <typeparamref name="TFlow"/> parsed from the
		/// <paramref name="message">current message instance's</paramref> flow.</param>
		/// <returns>true if the most recent trail step was parsed; otherwise, false.</returns>
		/// <exception cref="ArgumentNullException">
		/// message is null.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// <typeparamref name="TFlow"/> is not an enumeration.
		/// </exception>
		public static bool TryGetCurrent<TFlow>(this IMessageTrail message, out TFlow flowId) where TFlow : struct, IComparable, IFormattable, IConvertible
		{
			if (message == null)
			{
				throw new ArgumentNullException(nameof(message));
			}

			// The struct, IComparable, IFormattable and IConvertible constraints still admit types
			// such as int, hence this runtime check.
			if (!typeof(TFlow).IsEnum)
			{
				throw new InvalidOperationException($"Type {typeof(TFlow).Name} is not an enumeration.");
			}

			// Only the last step is parsed. If it does not parse, earlier steps are not tried and
			// false is returned.
			if (message.TrailSteps != null && message.TrailSteps.Any()
				&& MessageTrailContextAttribute.TryParse(message.TrailSteps.Last(), out string _, out flowId))
			{
				return true;
			}

			// Assigns the out value when the trail is empty and TryParse never ran, and makes
			// every false return yield default.
			flowId = default(TFlow);
			return false;
		}

		/// <summary>
		/// Creates a resulting <see cref="MessageProperties"/> instance from the values of the current message.
		/// </summary>
		/// <typeparam name="TMessage">
		/// <para>Type of the current message whose correlation properties are copied.</para>
		/// </typeparam>
		/// <param name="message">An instance of <see cref="IMessageTrail"/> bearing information regarding the flow in which
		/// a specific message appeared.</param>
		/// <returns>A new instance of <see cref="MessageProperties"/> bearing this instance's correlation information.</returns>
		/// <exception cref="ArgumentNullException">
		/// message is null.
		/// </exception>
		public static MessageProperties ToMessageProperties<TMessage>(this TMessage message) where TMessage : class, IMessage, IMessageTrail
		{
			if (message == null)
			{
				throw new ArgumentNullException(nameof(message));
			}

			// Copies the list rather than the reference, so later AddTrailStep calls on either
			// object leave the other unchanged.
			MessageProperties properties = new MessageProperties
			{
				CorrelationId = message.CorrelationId
			};

			if (message.TrailSteps != null)
			{
				properties.TrailSteps = new List<string>();
				properties.TrailSteps.AddRange(message.TrailSteps);
			}

			return properties;
		}
	}
}
