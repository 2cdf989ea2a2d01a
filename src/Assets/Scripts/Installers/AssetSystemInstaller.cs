/*
 * Installs the pooling system, then binds AssetLoader under three contracts and AssetProvider
 * under two, each with ToSingle, so both are also bound as IDisposable.
 */
using Happy.PoolingSystem;
using System;
using Crashers.AssetProviderSystem;


namespace Crashers.Installers.Systems
{
	using Zenject;

	public class AssetSystemInstaller : Installer
	{
		public override void InstallBindings()
		{
			Container.Install<PoolingSystemInstaller>();

			Container.Bind<Crashers.AssetProviderSystem.IAssetLoader>().ToSingle<Crashers.AssetProviderSystem.AssetLoader>();
			Container.Bind<Crashers.AssetProviderSystem.IAssetLoaderExternal>().ToSingle<Crashers.AssetProviderSystem.AssetLoader>();
			// This IDisposable binding and the one below add the loader and the provider side by
			// side to that contract.
			Container.Bind<IDisposable>().ToSingle<Crashers.AssetProviderSystem.AssetLoader>();

			Container.Bind<IAssetProvider>().ToSingle<Crashers.AssetProviderSystem.AssetProvider>();
			Container.Bind<IDisposable>().ToSingle<Crashers.AssetProviderSystem.AssetProvider>();
		}
	}
}
