/*
 * Hands the container to JsonUtils.RegisterForZenject once for each of five model types, from car
 * stats and upgrades to player health stats.
 */
namespace Crashers.Installers
{
	using Happy.Utils;
	using Zenject;

	public class JsonModelInstaller : Installer
	{
		public override void InstallBindings()
		{
		    JsonUtils.RegisterForZenject<CarStats>(Container);
		    JsonUtils.RegisterForZenject<CarUpgrade>(Container);
		    JsonUtils.RegisterForZenject<ZoneInfo>(Container);
		    JsonUtils.RegisterForZenject<OpponentData>(Container);

		    JsonUtils.RegisterForZenject<PlayerHealthStats>(Container);
		}
	}
}
