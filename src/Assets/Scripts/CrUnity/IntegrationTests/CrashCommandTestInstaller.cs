/*
 * Binds the GameSparks test helper as transient and registers CrashCommandTest as the
 * IInitializable Zenject constructs and initializes.
 */
using Foundation;
using Happy.Feedback_;
using UnityEngine;
using Zenject;

namespace Crashers.IntegrationTests
{
	public class CrashCommandTestInstaller : MonoInstaller
	{
		const string LOG_TAG = "BuyUpgradeCommandTestInstaller";

		public override void InstallBindings()
		{
			Container.Bind<GameSparksIntegrationTestUtil>().ToTransient<GameSparksIntegrationTestUtil>();

			Container.Bind<IInitializable>().ToSingle<CrashCommandTest>();
		}
	}
}
