/*
 * Turns hub messages into command runs. Each registered message type gets a subscription that, for
 * every message, asks the command factory for a command and executes it with that message.
 */
using UnityEngine;
using Happy.Messages;
using Zenject;

namespace Crashers
{
    public class CommandDispatcher : ICommandDispatcher
    {
        private IHappyMessengerHub _messengerHub;
        private ICommandFactory _commandFactory;

        public CommandDispatcher(IHappyMessengerHub messengerHub, ICommandFactory commandFactory)
        {
            _messengerHub = messengerHub;
            _commandFactory = commandFactory;
        }

        public void RegisterCommand<TMessage>() where TMessage: class, IHappyMessage
        {
            _messengerHub.Subscribe<TMessage>(msg =>
                {
                    // A command is created for each message rather than once at registration.
                    var command = _commandFactory.Create<TMessage>();
                    command.Execute(msg);
                });
        }
    }
}
