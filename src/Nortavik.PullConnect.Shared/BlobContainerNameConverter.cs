/*
 * Converts between customer ids and blob container names. FormatContainerName puts the customer-
 * prefix in front of an id, and the two TryGetCustomer overloads pull the id back out of a
 * container name or a blob URI with one shared regex. For example, id abc-1 becomes
 * customer-abc-1, and the path /customer-abc-1/data.json yields abc-1 again.
 */
using System;
using System.Text.RegularExpressions;

namespace Nortavik.PullConnect.Shared
{
    public static class BlobContainerNameConverter
    {
        /// <summary>
        /// The lookbehind needs customer- right before the id but keeps it out of the match. The id
        /// runs over lowercase letters, digits and hyphens and stops at the first other character,
        /// such as a slash or a capital letter. Only the first occurrence is used.
        /// </summary>
        private static readonly Regex CustomerIdEx = new(@"(?<=customer-)(?<customer>[-a-z0-9]+)",
            RegexOptions.Singleline | RegexOptions.ExplicitCapture);

        /// <summary>
        /// Throws ArgumentException for a null, empty or whitespace id. It makes no other check on
        /// the characters, so ids the regex cannot read back still pass.
        /// </summary>
        public static string FormatContainerName(string customerId)
        {
            if (string.IsNullOrWhiteSpace(customerId))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(customerId));

            return PullConnectConstants.Blobs.ContainerPrefix + customerId;
        }

        public static bool TryGetCustomer(Uri blobPath, out string customerId)
        {
            if (blobPath is { })
            {
                // For an absolute URI only the local path is searched, so the host and query
                // string are ignored. A relative URI is searched as its text.
                var path = blobPath.IsAbsoluteUri
                    ? blobPath.LocalPath
                    : blobPath.ToString();

                var match = CustomerIdEx.Match(path);

                if (match.Success)
                {
                    customerId = match.Groups["customer"].Value;
                    return true;
                }
            }

            // Both a null URI and a path without a match end here, with a null id and false.
            customerId = null;
            return false;
        }

        /// <summary>
        /// Applies the same regex to the whole string. A null name, or a name without customer-
        /// followed by a valid character, returns false and a null id.
        /// </summary>
        public static bool TryGetCustomer(string containerName, out string customerId)
        {
            if (containerName is { })
            {
                var match = CustomerIdEx.Match(containerName);

                if (match.Success)
                {
                    customerId = match.Groups["customer"].Value;
                    return true;
                }
            }

            customerId = null;
            return false;
        }
    }
}
