/*
 * Binds the GameSparks test helper as transient, creating one per resolve, and registers
 * DailyBonusTest as the IInitializable Zenject constructs and initializes.
 */
using Foundation;
using Happy.Feedback_;
using UnityEngine;
using Zenject;

namespace Crashers.IntegrationTests
{
    class DailyBonusTestInstaller : MonoInstaller
    {
        const string LOG_TAG = "DailyBonusTestInstaller";

        public override void InstallBindings()
        {
            Container.Bind<GameSparksIntegrationTestUtil>().ToTransient<GameSparksIntegrationTestUtil>();

            Container.Bind<IInitializable>().ToSingle<DailyBonusTest>();
        }
    }
}
