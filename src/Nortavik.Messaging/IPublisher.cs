/*
 * Contract for publishing one event message asynchronously, with optional cancellation. It is
 * contravariant in the event type.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Nortavik.Messaging
{
	public interface IPublisher<in TEvent> where TEvent : IEventMessage
	{
		Task Publish(TEvent eventMessage, CancellationToken cancellationToken = default(CancellationToken));
	}
}
