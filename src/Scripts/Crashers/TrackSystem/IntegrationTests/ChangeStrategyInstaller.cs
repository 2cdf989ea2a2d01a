/*
 * Adds the ChangeStrategy test as an initializable on top of the shared track test bindings.
 */
using Zenject;
using UnityEngine;
using Crashers.GameStates.Race;


namespace Crashers.IntegrationTests
{
	public class ChangeStrategyInstaller : TrackControllerTestInstaller
	{
		public override void InstallBindings()
		{
			base.InstallBindings();

			Container.Bind <IInitializable>().ToSingle<ChangeStrategy>();
	
		}


	}
}
