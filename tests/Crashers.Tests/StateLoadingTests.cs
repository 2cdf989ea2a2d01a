using System.Collections.Generic;
using System.IO;
using Crashers.AssetProviderSystem;
using Crashers.Installers.Systems;
using Foundation;
using Happy.Messages;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	public class StateLoadingTests
	{
		const string Boot = @"[{""name"": ""SceneContext"", ""components"": {
			""Zenject.CompositionRoot"": {""Installers"": [""SceneContext:EmptyInstaller""]}, ""Crashers.Installers.EmptyInstaller"": {}}}]";

		// An asset scene as the AssetLoader loads it: a RootObject named as the asset, pointing at the asset's object.
		static string AssetScene(string assetId)
		{
			return @"[{""name"": """ + assetId + @""", ""components"": {""Crashers.RootObject"": {""RootTarget"": """ + assetId + @"Screen""}}},
				{""name"": """ + assetId + @"Screen""}]";
		}

		[Fact]
		public void TheGarageStateIsLoadedOnceTheTasksLoadingItsScreensHaveRunToTheirEnd()
		{
			Player.Reset();
			Player.ViewsFolder = Path.Combine(Path.GetTempPath(), "crashers-tests-views");
			Directory.CreateDirectory(Player.ViewsFolder);
			File.WriteAllText(Path.Combine(Player.ViewsFolder, "Boot.json"), Boot);
			File.WriteAllText(Path.Combine(Player.ViewsFolder, "UI_Garage.json"), AssetScene("UI_Garage"));
			File.WriteAllText(Path.Combine(Player.ViewsFolder, "CarIcons.json"), AssetScene("CarIcons"));
			SceneManager.LoadScene("Boot");
			DiContainer container = GlobalCompositionRoot.Instance.Container;
			container.Bind<IHappyMessengerHub>().ToSingle<HappyMessengerHub>();
			container.Install<AssetSystemInstaller>();
			Player.Frame();
			var loaded = new List<string>();
			container.Resolve<IHappyMessengerHub>().Subscribe<AssetLoadedMsg>(msg => loaded.Add(msg.AssetId));

			Task load = container.Instantiate<HideoutGarageState>().Load();

			Assert.False(load.IsCompleted);
			Assert.True(Player.RunUntil(() => load.IsCompleted, 5f));
			Assert.Equal(new[] { "UI_Garage", "CarIcons" }, loaded);
			IAssetLoader assets = container.Resolve<IAssetProvider>().AssetLoader;
			Assert.Equal("UI_GarageScreen", assets.GetPreLoadedAsset("UI_Garage").name);
			Assert.False(assets.GetPreLoadedAsset("CarIcons").activeSelf);
		}
	}
}
