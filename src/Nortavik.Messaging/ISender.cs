/*
 * Contract for sending commands asynchronously, either singly or as a sequence, with each call
 * cancellable. It is contravariant in the command type.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Nortavik.Messaging
{
	public interface ISender<in TCommand> where TCommand : ICommandMessage
	{
		Task Send(TCommand command, CancellationToken cancellationToken = default(CancellationToken));
		Task Send(IEnumerable<TCommand> commands, CancellationToken cancellationToken = default(CancellationToken));
	}
}
