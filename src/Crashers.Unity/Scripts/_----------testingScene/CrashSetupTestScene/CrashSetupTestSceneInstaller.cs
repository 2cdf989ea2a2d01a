using Zenject;

namespace Crashers
{
	/// <summary>
	/// All Singletons should be
	/// bound here.
	/// </summary>
	public class CrashSetupTestSceneInstaller : MonoInstaller
	{
		// NOTE: If bindings do not work make sure this binding precedes other singleton
		public override void InstallBindings()
		{
			// Rebind drops the previous binding in the global container and puts the testing
			// game-state factory and the test balance provider in its place.
			var container = GlobalCompositionRoot.Instance.Container;
			container.Rebind<IGameStateFactory<Crashers.GameStates.GameStateId>>().ToSingle<Crashers.GameStates.GameStateTestingFactory>();
			container.Rebind<IBalanceDataProvider>().ToSingle<BalanceDataTestProvider>();
		}
	}
}
