/*
 * The default loading screen. Load fetches the UI_LoadingScreen asset under this class's own
 * loader id. Show and Hide drive the UI system for that id. Unload releases everything loaded
 * under the id and then asks Unity to free unused assets. RootGameStateMachine calls Load, Show,
 * Hide and Unload in that order.
 */
using Foundation;

namespace Crashers
{
	public class LoadingScreen : ILoadingScreen
	{
		private const string LOADER_ID = "LoadingScreen";

		private IUISystem UISystem;
		private IAssetProvider AssetProvider;

		public LoadingScreen(IUISystem uiSystem, IAssetProvider assetProvider)
		{
			this.UISystem = uiSystem;
			this.AssetProvider = assetProvider;
		}

		public Task Load()
		{
			return AssetProvider.LoadAssetAsync("UI_LoadingScreen", LOADER_ID, AssetLoadPriority.Immediate);
		}

		public Task Show()
		{
			return UISystem.ShowAndPrepareUIForState(LOADER_ID);
		}

		public Task PrepareHide()
		{
			return (UISystem.GetActiveUIForState(LOADER_ID) as UI_LoadingWithHints).PrepareHide();
		}

		public Task Hide()
		{
			return UISystem.HideUIForState(LOADER_ID, true);
		}

		public void Unload()
		{
			AssetProvider.UnloadByLoaderId(LOADER_ID);
			UnityEngine.Resources.UnloadUnusedAssets();
		}	
	}
}
