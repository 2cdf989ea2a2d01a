/*
 * Binds one GameSparksIntegrationTestUtil and SelectRaceCommandTest as the IInitializable, so
 * Zenject builds and starts the test.
 */
using Zenject;

namespace Crashers.IntegrationTests
{
	class SelectRaceCommandTestInstaller : MonoInstaller
	{
		public SelectRaceCommandTestInstaller()
		{
		}

		public override void InstallBindings()
		{
			Container.Bind<GameSparksIntegrationTestUtil>().ToSingle();
			Container.Bind<IInitializable>().ToSingle<SelectRaceCommandTest>();
		}
	}	
}
