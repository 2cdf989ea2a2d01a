/*
 * Resolves the command for a message type from the dependency container each time Create is
 * called.
 */
using UnityEngine;
using Zenject;

namespace Crashers
{
    public class CommandFactory : ICommandFactory
    {
        private DiContainer _container; 

        public CommandFactory(DiContainer container)
        {
            _container = container;
        }

        public ICommand<TMessage> Create<TMessage>()
        {
            return _container.Resolve<ICommand<TMessage>>();

        }
    }
}
