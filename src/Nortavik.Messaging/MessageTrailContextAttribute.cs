using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Nortavik.Messaging
{
    /// <summary>
    /// Supplies message trail metadata describing an annotated enumeration's capability to identify
    /// elements of the flow and route messages.
    /// </summary>
    /// <remarks>
    /// A name may be supplied and is used in concert with the annotated enumeration type's name to identify
    /// elements of the flow.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class MessageTrailContextAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance bearing the specified <paramref name="name">context name</paramref> of the
        /// specified <see cref="Type">enumeration type</see>, identified by <paramref name="flowType"/>.
        /// </summary>
        /// <param name="name">The message trail step context.</param>
        /// <param name="flowType">Enumeration type backing the allowable points in the flow.</param>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/> is null or empty.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="flowType"/> is null.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="flowType"/> is not an enumeration type.
        /// </exception>
        public MessageTrailContextAttribute(string name, Type flowType)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Value cannot be null or empty.", nameof(name));
            }

            if (flowType == null)
            {
                throw new ArgumentNullException(nameof(flowType));
            }

            if (!flowType.IsEnum)
            {
                throw new ArgumentOutOfRangeException(nameof(flowType), flowType, "Value is not an enumeration.");
            }

            Name = name;
            FlowType = flowType;
        }

        /// <summary>
        /// Gets the message trail step context.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the enumeration type backing the allowable points in this flow context.
        /// </summary>
        public Type FlowType { get; }

        /// <summary>
        /// Produces "Name.Member". For example, Name "Orders" and flow value Received give
        /// "Orders.Received".
        /// </summary>
        internal string FormatStepInternal(Enum flowId)
        {
            Validate(flowId);
            return string.Format("{0}.{1:G}", Name, flowId);
        }

        /// <summary>
        /// Requires the exact declared enum type; another enum with the same underlying values is
        /// rejected.
        /// </summary>
        internal void Validate(Enum flowId)
        {
            if (flowId == null)
            {
                throw new ArgumentNullException(nameof(flowId));
            }

            Type enumType = flowId.GetType();

            if (FlowType != enumType)
            {
                string message = $"Value is of type '{enumType}' which does not equal the {nameof(FlowType)} '{FlowType}'.";
                throw new ArgumentOutOfRangeException(nameof(flowId), flowId, message);
            }
        }

        /// <summary>
        /// Uses the attribute on the enum's own assembly. If that assembly has none, GetAttribute
        /// throws InvalidOperationException.
        /// </summary>
        internal static string FormatStep(Enum flowId)
        {
            if (flowId == null)
            {
                throw new ArgumentNullException(nameof(flowId));
            }

            return GetAttribute(flowId.GetType().Assembly).FormatStepInternal(flowId);
        }

        /// <summary>
        /// Both the context name and the member are compared case-sensitively. Enum.TryParse also
        /// accepts a numeric member such as "Orders.3". A null trailStep throws from Regex.Match.
        /// </summary>
        internal static bool TryParse<T>(string trailStep, out string name, out T flowId) where T : struct, IComparable, IConvertible, IFormattable
        {
            Type enumType = typeof(T);
            Match match = TrailStepRegex.Match(trailStep);

            if (match.Success
                && TryGetAttribute(enumType.Assembly, out MessageTrailContextAttribute attribute)
                && attribute.Name == match.Groups["name"].Value
                && Enum.TryParse(match.Groups["flowId"].Value, out flowId))
            {
                name = attribute.Name;
                return true;
            }

            name = null;
            flowId = default(T);
            return false;
        }

        internal static bool IsFlowType(Type enumType)
        {
            if (enumType == null)
            {
                throw new ArgumentNullException(nameof(enumType));
            }

            // True only for the one enum that its own assembly's attribute names as FlowType.
            return enumType.IsEnum && TryGetAttribute(enumType.Assembly, out MessageTrailContextAttribute attribute) && attribute.FlowType == enumType;
        }

        /// <summary>
        /// Exactly one dot separating two word-character runs; anything else fails TryParse.
        /// </summary>
        private static readonly Regex TrailStepRegex = new Regex("^(?<name>\\w+)\\.(?<flowId>\\w+)$", RegexOptions.ExplicitCapture | RegexOptions.Singleline);
        /// <summary>
        /// Caches null for unannotated assemblies too, so each assembly is reflected at most once,
        /// barring concurrent first calls.
        /// </summary>
        private static readonly ConcurrentDictionary<Assembly, MessageTrailContextAttribute> AttributesByAssembly = new ConcurrentDictionary<Assembly, MessageTrailContextAttribute>();

        private static MessageTrailContextAttribute GetAttribute(Assembly assembly)
        {
            if (!TryGetAttribute(assembly, out MessageTrailContextAttribute attribute))
            {
                throw new InvalidOperationException($"Assembly '{assembly.GetName().Name}' is not annotated with '{typeof(MessageTrailContextAttribute)}'.");
            }

            return attribute;
        }

        private static bool TryGetAttribute(Assembly assembly, out MessageTrailContextAttribute attribute)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException(nameof(assembly));
            }

            attribute = AttributesByAssembly.GetOrAdd(assembly, ass => assembly.GetCustomAttribute<MessageTrailContextAttribute>());
            return attribute != null;
        }
    }
}
