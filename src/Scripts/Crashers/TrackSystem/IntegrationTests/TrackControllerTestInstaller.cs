using Zenject;

namespace Crashers.IntegrationTests
{
	/// <summary>
	/// Base installer of the track controller test scenes: the track, cars and race state machine come from the global
	/// installers; the balance data is the offline one.
	/// </summary>
	public class TrackControllerTestInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			GlobalCompositionRoot.Instance.Container.Rebind<IBalanceDataProvider>().ToSingle<BalanceDataTestProvider>();
		}
	}
}
