namespace Nortavik.Messaging
{
	/// <summary>
	/// Adds no members to IMessage; the type alone marks an event.
	/// </summary>
	public interface IEventMessage : IMessage
	{
	}
}
