/*
 * Binds the acceleration boost effect factory and the speed override effect as concrete single
 * instances.
 */
using Zenject;

namespace Crashers.Installers.Systems
{
	public class CarEffectsInstaller : Installer
	{
		public override void InstallBindings()
		{
			Container.Bind<AccelerationBoostEffect.Factory>().ToSingle();
			Container.Bind<SpeedOverrideEffect>().ToSingle();
		}
	}
}
