using System;
using Zenject;

namespace Crashers.IntegrationTests
{
	/// <summary>
	/// Base of the track's integration test scenes: the game's systems come from the global installers; the tests run
	/// on the offline balance data. Each test scene's installer adds its test.
	/// </summary>
	public class TrackControllerTestInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			GlobalCompositionRoot.Instance.Container.Rebind<IBalanceDataProvider>().ToSingle<BalanceDataTestProvider>();
			GlobalCompositionRoot.Instance.Container.Bind<IDisposable>().ToSingle<BalanceDataTestProvider>();
		}
	}
}
