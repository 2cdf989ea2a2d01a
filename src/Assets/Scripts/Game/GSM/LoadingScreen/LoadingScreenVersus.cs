/*
 * The versus loading screen, built on the UI_Versus asset and its own loader id. It follows the
 * same Load, Show, Hide, Unload sequence as the default screen, but Show also fades the music out.
 */
using Foundation;

namespace Crashers
{
	public class LoadingScreenVersus : ILoadingScreen
	{
		private const string LOADER_ID = "LoadingScreenVersus";
		
		private IUISystem UISystem;
		private IAssetProvider AssetProvider;
		private IAudioController AudioController;

		public LoadingScreenVersus(IUISystem uiSystem, IAssetProvider assetProvider, IAudioController audioController)
		{
			this.UISystem = uiSystem;
			this.AssetProvider = assetProvider;
			this.AudioController = audioController;
		}
		
		public Task Load()
		{
			return AssetProvider.LoadAssetAsync("UI_Versus", LOADER_ID, AssetLoadPriority.Immediate);		
		}
		
		public Task Show()
		{
			// The music fade is started but not awaited, so the returned task covers only the UI
			// being shown and prepared.
			AudioController.FadeOutMusic(1.5f);
			return UISystem.ShowAndPrepareUIForState(LOADER_ID);
		}

		public Task PrepareHide()
		{
			return (UISystem.GetActiveUIForState(LOADER_ID) as UI_Versus).PrepareHide();
		}
		
		public Task Hide()
		{
			return UISystem.HideUIForState(LOADER_ID, true);
		}
		
		public void Unload()
		{
			AssetProvider.UnloadByLoaderId(LOADER_ID);
			// Runs after releasing this screen's loader id, so assets that only this screen used
			// can be freed.
			UnityEngine.Resources.UnloadUnusedAssets();
		}	
	}
}
