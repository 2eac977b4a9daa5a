/*
 * Contract for any message that carries a settable correlation identifier.
 */
namespace Nortavik.Messaging
{
	public interface IMessage
	{
		string CorrelationId { get; set; }
	}
}
