using System;
using System.Collections.Generic;
using System.Linq;

namespace Nortavik.Messaging
{
	/// <summary>
	/// Provides failure event message bookkeeping extensions.
	/// </summary>
	public static class FailedEventMessageExtensions
	{
		private const string MessageSeparator = "|";

		/// <summary>
		/// Applies bookkeeping details of this <see cref="Exception">exception</see> to this instance of
		/// <see cref="IEventMessage">event message</see>.
		/// </summary>
		/// <param name="current">The <see cref="IFailedEventMessage">failure event message</see> instance.</param>
		/// <param name="exception">The design-based exception type being reported.</param>
		public static void Apply(this IFailedEventMessage current, Exception exception)
		{
			// A null message is a caller error. A null exception is not.
			if (current == null)
			{
				throw new ArgumentNullException(nameof(current));
			}

			// A null exception leaves the message untouched.
			if (exception == null)
			{
				return;
			}

			// DataType holds only the outermost exception type.
			current.DataType = exception.GetType().Name;
			List<Exception> exceptions = new List<Exception>();
			Exception link = exception;

			do
			{
				exceptions.Add(link);
				link = link.InnerException;
			} while (link != null);

			// Outermost first, for example "InvalidOperationException: a|IOException: b". A
			// message that itself contains "|" splits into extra entries when read back by
			// TryGetMessages.
			current.Data = string.Join(MessageSeparator, exceptions.Select(x => x.GetType().Name + ": " + x.Message));

			// The search runs innermost first, so the deepest exception that carries an activity
			// id wins. If none carries one, ActivityId keeps its prior value.
			exceptions.Reverse();

			foreach (Exception x in exceptions)
			{
				if (x.TryGetActivityId(out string activityId))
				{
					current.ActivityId = activityId;
					break;
				}
			}
		}

		/// <summary>
		/// Attempts to retrieve bookkeeping description messages carried by the current <see cref="IFailedEventMessage.Data"/>
		/// instance.
		/// </summary>
		/// <param name="current">The <see cref="IFailedEventMessage">failure event message</see> instance.</param>
		/// <param name="messages">When this method returns, contains a list of any text values supplied by the
		/// <paramref name="current">current failure event message's</paramref> ~Data~.</param>
		/// <returns>true if messages were retrieved; otherwise, false.</returns>
		public static bool TryGetMessages(this IFailedEventMessage current, out IList<string> messages)
		{

			if (current == null)
			{
				throw new ArgumentNullException(nameof(current));
			}

			object data = current.Data;

			if (data == null)
			{
				messages = null;
				return false;
			}

			// A string is split on the separator with empty entries dropped, so an empty string
			// yields true with no messages. A string list is returned as is, and any other type
			// yields false.
			switch (data)
			{
				case string stringData:
					messages = stringData.Split(new[] { MessageSeparator }, StringSplitOptions.RemoveEmptyEntries);
					break;

				case IList<string> textMessages:
					messages = textMessages;
					break;

				default:
					messages = null;
					break;
			}

			return messages != null;
		}
	}
}
