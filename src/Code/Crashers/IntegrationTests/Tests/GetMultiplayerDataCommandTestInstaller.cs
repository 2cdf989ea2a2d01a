/*
 * Zenject installer for the multiplayer data test: one shared GameSparksIntegrationTestUtil, and
 * the test bound as the IInitializable whose Initialize starts it.
 */
using Zenject;
using Happy.Feedback_;
using Foundation;
using Crashers.IntegrationTests;
using Happy.Utils;
using UnityEngine;

namespace Crashers.IntegrationTests
{
    class GetMultiplayerDataCommandTestInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<GameSparksIntegrationTestUtil>().ToSingle();
            Container.Bind<IInitializable>().ToSingle<GetMultiplayerDataCommandTest>();
        }
    }
}
