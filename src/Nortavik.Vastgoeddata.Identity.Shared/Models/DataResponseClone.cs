/*
 * Pairs a data value with a read-only list of messages, capping that list at 50 entries plus one
 * summary line.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Nortavik.Vastgoeddata.Identity.Shared.Models
{
    /// <summary>
    /// Clone van DataResponse
    /// </summary>
    internal class DataResponseClone<T>
    {
        /// <summary>
        /// Upper bound on copied messages; a longer input gets this many entries and then one extra
        /// summary line.
        /// </summary>
        private static readonly int maxMessagesInOutput = 50;

        public T Data { get; }

        public ReadOnlyCollection<string> Messages { get; private set; }

        public DataResponseClone(T data, List<string> messages = null)
        {
            Data = data;

            SetMessages(messages);
        }

        public void SetMessages(List<string> messages)
        {
            messages = messages ?? new List<string>();

            var totalMessagesCount = messages.Count;

            List<string> messagesForOutput;

            // Example: 120 messages give the first 50 plus "...50 of total 120 messages
            // listed...", so 51 entries. Exactly 50 messages take the else branch unchanged.
            if (totalMessagesCount > maxMessagesInOutput)
            {
                messagesForOutput = messages.Take(maxMessagesInOutput).ToList();
                messagesForOutput.Add($"...{maxMessagesInOutput} of total {totalMessagesCount} messages listed...");
            }
            else
            {
                // Copies the list, so later changes to the caller's list do not show up in
                // Messages; a null input has already become an empty list.
                messagesForOutput = messages.ToList();
            }

            Messages = messagesForOutput.AsReadOnly();
        }
    }
}
