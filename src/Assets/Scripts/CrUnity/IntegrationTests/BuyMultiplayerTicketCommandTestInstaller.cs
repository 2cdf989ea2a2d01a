/*
 * Binds the GameSparks test helper as a single instance and registers
 * BuyMultiplayerTicketCommandTest as an IInitializable, so Zenject builds it and calls Initialize.
 */
using Foundation;
using Happy.Feedback_;
using Happy.Messages;
using UnityEngine;
using Zenject;

namespace Crashers.IntegrationTests
{
    class BuyMultiplayerTicketCommandTestInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<GameSparksIntegrationTestUtil>().ToSingle();
            Container.Bind<IInitializable>().ToSingle<BuyMultiplayerTicketCommandTest>();
        }
    }
}
