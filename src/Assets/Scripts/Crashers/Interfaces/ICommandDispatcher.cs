/*
 * Registers commands per message type; messages must be IHappyMessage classes.
 */
using Happy.Messages;

namespace Crashers
{
	public interface ICommandDispatcher
	{
		void RegisterCommand<TMessage>() where TMessage : class, IHappyMessage;
	}
}
