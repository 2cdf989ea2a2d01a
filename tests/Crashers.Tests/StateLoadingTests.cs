/*
 * Loads the garage state's assets on a bare boot scene with only the asset system installed, and
 * checks that the state's Load task ends once both of its screens are loaded, in order, and kept
 * as preloaded assets.
 */
using System.Collections.Generic;
using Crashers.AssetProviderSystem;
using Crashers.Installers.Systems;
using Foundation;
using Happy.Messages;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	public class StateLoadingTests
	{
		const string Boot = "[" + Game.SceneContext + "]";

		// An asset scene as the AssetLoader loads it: a RootObject named as the asset, pointing at the asset's object.
		static string AssetScene(string assetId)
		{
			// For UI_Garage: a root object UI_Garage whose RootObject targets a second object,
			// UI_GarageScreen.
			return @"[{""name"": """ + assetId + @""", ""components"": {""Crashers.RootObject"": {""RootTarget"": """ + assetId + @"Screen""}}},
				{""name"": """ + assetId + @"Screen""}]";
		}

		[Fact]
		public void TheGarageStateIsLoadedOnceTheTasksLoadingItsScreensHaveRunToTheirEnd()
		{
			DiContainer container = Game.LoadScene("Boot", Boot);
			Game.WriteView("UI_Garage", AssetScene("UI_Garage"));
			Game.WriteView("CarIcons", AssetScene("CarIcons"));
			container.Bind<IHappyMessengerHub>().ToSingle<HappyMessengerHub>();
			container.Install<AssetSystemInstaller>();
			Player.Frame();
			var loaded = new List<string>();
			container.Resolve<IHappyMessengerHub>().Subscribe<AssetLoadedMsg>(msg => loaded.Add(msg.AssetId));

			Task load = container.Instantiate<HideoutGarageState>().Load();

			// Load returns before the assets are in; only the frames run by Player complete it.
			Assert.False(load.IsCompleted);
			Assert.True(Player.RunUntil(() => load.IsCompleted, 5f));
			Assert.Equal(new[] { "UI_Garage", "CarIcons" }, loaded);
			IAssetLoader assets = container.Resolve<IAssetProvider>().AssetLoader;
			Assert.Equal("UI_GarageScreen", assets.GetPreLoadedAsset("UI_Garage").name);
			// The loaded CarIcons object is kept inactive.
			Assert.False(assets.GetPreLoadedAsset("CarIcons").activeSelf);
		}
	}
}
