/*
 * Binds one shared GearShiftTest as both IInitializable and ITickable, then installs the
 * essential, car and car-effect systems it depends on.
 */
using Happy.Messages;
using Happy.Utils;
using UnityEngine;
using Zenject;
using Crashers.Installers.Systems;



namespace Crashers.IntegrationTests
{
	public class GearShiftTestInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			Container.Bind<IInitializable>().ToSingle<GearShiftTest>();
			Container.Bind<ITickable>().ToSingle<GearShiftTest>();
			Container.Install<EssentialSystemsInstaller>();
			Container.Install<CarInstaller>();
			Container.Install<CarEffectsInstaller>();
		}
	}
}
