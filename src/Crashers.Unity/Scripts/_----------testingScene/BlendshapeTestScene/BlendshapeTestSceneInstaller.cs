using Zenject;

namespace Crashers
{
	/// <summary>
	/// All Singletons should be
	/// bound here.
	/// </summary>
	public class BlendshapeTestSceneInstaller : MonoInstaller
	{
		// NOTE: If bindings do not work make sure this binding precedes other singleton
		public override void InstallBindings()
		{
		    // Bindings go into the global container, so the test provider replaces the global
		    // IBalanceDataProvider.
		    var container = GlobalCompositionRoot.Instance.Container;
			container.Rebind<IBalanceDataProvider>().ToSingle<BalanceDataTestProvider>();
			// The test provider is also exposed through the IDisposable binding.
			container.Bind<System.IDisposable>().ToSingle<BalanceDataTestProvider>();
		}
	}
}
