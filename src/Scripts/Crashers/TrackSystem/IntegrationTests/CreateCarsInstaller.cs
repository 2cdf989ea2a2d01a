/*
 * Adds the CreateCars test as an initializable alongside the shared track test bindings.
 */
using Zenject;
using UnityEngine;

namespace Crashers.IntegrationTests
{
	public class CreateCarsInstaller : TrackControllerTestInstaller
	{
		public override void InstallBindings()
		{
			Container.Bind <IInitializable>().ToSingle<CreateCars>();		
			base.InstallBindings();
		}


	}
}
