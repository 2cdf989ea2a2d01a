/*
 * Binds the GameSparks test helper as transient, so each resolve makes a new instance, and
 * registers BuyPowerUpCommandTest as the IInitializable that Zenject constructs and initializes.
 */
using Foundation;
using Happy.Feedback_;
using UnityEngine;
using Zenject;

namespace Crashers.IntegrationTests
{
    public class BuyPowerUpCommandTestInstaller : MonoInstaller
    {
        const string LOG_TAG = "BuyPowerUpCommandTestInstaller";

        public override void InstallBindings()
        {
            Container.Bind<GameSparksIntegrationTestUtil>().ToTransient<GameSparksIntegrationTestUtil>();

            Container.Bind<IInitializable>().ToSingle<BuyPowerUpCommandTest>();
        }
    }
}
