/*
 * Runs one message; the in modifier lets a base-message command serve derived messages.
 */
using Happy.Messages;

namespace Crashers
{
	public interface ICommand<in TMessage> : ICommandFinder
	{
		void Execute(TMessage message);
	}
}
