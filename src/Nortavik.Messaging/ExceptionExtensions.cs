using System;

namespace Nortavik.Messaging
{
	/// <summary>
	/// Provides <see cref="Exception"/> <see cref="Exception.Data"/> bookkeeping extensions.
	/// </summary>
	public static class ExceptionExtensions
	{
		/// <summary>
		/// Key shared by both methods; renaming it hides entries written under the old key from
		/// TryGetActivityId.
		/// </summary>
		internal const string ExceptionActivityIdKey = "ActivityId";

		/// <summary>
		/// Attempts to populate a <see cref="Exception.Data"/> entry with an activity identifier.
		/// </summary>
		/// <remarks>The provided activity identifier will overwrite an existing entry, if any.</remarks>
		/// <param name="current">The current <see cref="Exception"/> instance.</param>
		/// <param name="activityId">The identifier of external activity associated with the <paramref name="current">exception</paramref>.</param>
		/// <returns>true if adding the activityId succeeds; otherwise, false.</returns>
		/// <exception cref="ArgumentNullException">
		/// current is null.
		/// </exception>
		public static bool TryAddActivityId(this Exception current, string activityId)
		{
			if (current == null)
			{
				throw new ArgumentNullException(nameof(current));
			}

			// Null or empty ids are not stored, so any existing entry is left untouched and false
			// is returned.
			if (string.IsNullOrEmpty(activityId))
			{
				return false;
			}

			current.Data[ExceptionActivityIdKey] = activityId;
			return true;
		}

		/// <summary>
		/// Attempts to retrieve the value of an entry in the exception's <see cref="Exception.Data"/> that is associated with
		/// an activity.
		/// </summary>
		/// <param name="current">The current <see cref="Exception"/> instance.</param>
		/// <param name="activityId">
		/// When this method returns, contains the value of the specified <paramref name="current">exception</paramref>'s
		/// ~ActivityId~ if an entry exists; otherwise, null.
		/// </param>
		/// <returns>true if a `ActivityId` entry is found; otherwise, false.</returns>
		/// <exception cref="ArgumentNullException">
		/// current is null.
		/// </exception>
		public static bool TryGetActivityId(this Exception current, out string activityId)
		{
			if (current == null)
			{
				throw new ArgumentNullException(nameof(current));
			}

			if (current.Data.Contains(ExceptionActivityIdKey))
			{
				// The cast throws InvalidCastException if another writer stored a non-string under
				// this key. A stored null or empty value returns false but still comes out.
				activityId = (string) current.Data[ExceptionActivityIdKey];
				return !string.IsNullOrEmpty(activityId);
			}

			activityId = null;
			return false;
		}
	}
}
