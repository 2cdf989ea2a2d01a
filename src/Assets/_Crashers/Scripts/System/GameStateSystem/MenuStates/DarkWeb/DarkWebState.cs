/*
 * Menu state for the dark web screen. Load waits in a coroutine until the three listed UI assets
 * are loaded under this state's loader id, and EnterComplete announces entry with a
 * DarkWebStateEnteredMessage carrying that id. Exit unloads the group, and Enter, Leave, Pause and
 * Resume do no work.
 */
using Foundation;
using System.Collections.Generic;
using Happy.Feedback_;
using System.Collections;

namespace Crashers.GameStates.Menu
{
	public class DarkWebState : IGameState<MenuStateId>
	{
		private const string LOADER_ID = "State://Menu/DarkWeb";
		private IAssetProvider AssetProvider;

		private Happy.Messages.IHappyMessengerHub MessengerHub;

		private UserAccount UserAccount;
		private IUnlockSystem<UnlockId> UnlockSystem;

		/// <summary>
		/// These assets are loaded and unloaded as one group under LOADER_ID.
		/// </summary>
		private readonly List<string> AssetList = new List<string>
			{
					"UI_DarkWeb",
					"DarkWebPowerupElement",
					"DarkWebSponsorElement",
			};


		public DarkWebState(
			IAssetProvider assetProvider, 
			Happy.Messages.IHappyMessengerHub messengerHub,
			UserAccount userAccount,
			IUnlockSystem<UnlockId> unlockSystem)
		{
			AssetProvider = assetProvider;
			MessengerHub = messengerHub;
			this.UserAccount = userAccount;
			this.UnlockSystem = unlockSystem;
		}
		
		public MenuStateId Id
		{
			get { return MenuStateId.DarkWeb; }
		}

		public string LoaderId
		{
			get { return LOADER_ID; }
		}
		
		public string ForcedScreenOrderId { get; private set; }

		public Task Load()
		{
			return Task.StartCoroutineAsTask(Co_Load());
		}

		private IEnumerator Co_Load()
		{
			// WaitInCoroutine makes the Task from Load finish only once the asset load has
			// finished.
			yield return AssetProvider.LoadAssetsAsync(AssetList, LOADER_ID, 0).WaitInCoroutine();
		}

		public Task Enter(MenuStateId oldStateId)
		{
			return Task.EmptyTask;
		}

		public void EnterComplete()
		{
			MessengerHub.Publish(new DarkWebStateEnteredMessage(this, LoaderId));
		}

		public void Pause()
		{}

		public void Resume()
		{}

		public Task Leave()
		{
			return Task.EmptyTask;
		}

		public void Exit()
		{
			AssetProvider.UnloadByLoaderId(LOADER_ID);
		}
	}
}
