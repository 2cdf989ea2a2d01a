/*
 * Creates the command for a message type; TMessage here is unconstrained.
 */
namespace Crashers
{
	public interface ICommandFactory
	{
		ICommand<TMessage> Create<TMessage>();
	}
}
