namespace Nortavik.Messaging
{
	/// <summary>
	/// Adds no members to IMessage; the type alone marks a command.
	/// </summary>
	public interface ICommandMessage : IMessage
	{
	}
}
