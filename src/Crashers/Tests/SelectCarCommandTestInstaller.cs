/*
 * Binds one GameSparksIntegrationTestUtil and SelectCarCommandTest as the IInitializable, so
 * Zenject builds and starts the test.
 */
using Zenject;

namespace Crashers.IntegrationTests
{
	class SelectCarCommandTestInstaller : MonoInstaller
	{
		public SelectCarCommandTestInstaller()
		{
		}

		public override void InstallBindings ()
		{
			Container.Bind<GameSparksIntegrationTestUtil>().ToSingle();
			Container.Bind<IInitializable>().ToSingle<SelectCarCommandTest>();
		}
	}	
}
