using Crashers.UI;
using Happy;
using Happy.Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Foundation;
using Happy.Feedback_;

namespace Crashers
{
    /// <summary>
    /// This class provides the basic logic for displaying UIs in a prioritized manner.
    /// </summary>
    public class UISystem : IDisposable, IUISystem
    {
        /// <summary>
        /// Defines where the furthermost UI canvas will appear, when displaying multiple canvases.
        /// </summary>
        private const float furthermostCanvasDistance = 1000f;

        /// <summary>
        /// Tag passed to Feedback.Error so this system's errors can be told apart in the log.
        /// </summary>
        private const string LOG_TAG = "UISystem";

        /// <summary>
        /// Virtual loader id that this entity uses to load assets from AssetProvider.
        /// </summary>
        private const string LOADER_ID = "System://UISystem";

        /// <summary>
        /// Provides us access to the asset repository of the application. E.g. Screens and UI
        /// elements are loaded with this interface.
        /// </summary>
        IAssetProvider AssetProvider;

        /// <summary>
        /// The messengerHub is used to listen to the asset loaded event, so we can precisely grab the UI created.
        /// </summary>
        IHappyMessengerHub MessengerHub;

        /// <summary>
        /// These tokens hold the subscriptions to the asset loaded and unloaded messages.
        /// </summary>
        HappyMessageSubscriptionToken AssetLoadedMsgSubscription;
        HappyMessageSubscriptionToken AssetUnloadedMsgSubscription;

        /// <summary>
        /// This dictionary contains the UI screens which has been loaded. Key contains the loaderId,
        /// value contains the actual UI object component.
        /// 
        /// UI screens are instantiated in "passive" mode, so they must be explicitly shown by the user.
        /// </summary>
        Dictionary<string, List<UIScreen>> LoadedScreensByLoaderId = new Dictionary<string, List<UIScreen>>();

        /// <summary>
        /// Holds those UI screens which has been instantiated, but have not been shown yet.
        /// Note, UI screens are instantiated when we want to show a given UI, but they are activated when the actual show-command is given by the user.
        /// </summary>
        Dictionary<string, GameObject> PreparedScreensByLoaderId = new Dictionary<string, GameObject>();

        /// <summary>
        /// This dictionary contains the IDs of the loaders which has an active UI shown.
        /// </summary>
        Dictionary<string, UIScreen> ActiveScreensByLoaderId = new Dictionary<string, UIScreen>();

        /// <summary>
        /// This dictionary maps asset IDs to screens.
        /// </summary>
        Dictionary<string, UIScreen> LoadedScreensByAssetId = new Dictionary<string, UIScreen>();

        /// <summary>
        /// This list holds the active screens in the update order, which means those screens which must be updated first,
        /// resulting that they'll be overlayed by others.
        /// </summary>
        List<UIScreen> ActiveScreensInOrderOfShowing = new List<UIScreen>();

        /// <summary>
        /// This list holds the active screens in the calling order, which means those screens which are opened last will be listed first.
        /// This list is used to ensure that the last called screen will be closed first.
        /// </summary>
        List<UIScreen> ActiveScreensInOrderOfCalling = new List<UIScreen>();

        /// <summary>
        /// Null until Init finishes. Screens that load earlier get a null worldCamera, which
        /// Co_Init patches later.
        /// </summary>
        GameObject UICameraObject;
        Camera UICamera;

        /// <summary>
        /// This constructor subscribes to the asset messages and stores the asset provider.
        /// </summary>
        public UISystem(IHappyMessengerHub messengerHub, IAssetProvider assetProvider)
        {
            // Subscribing here, before Init, means screens can be registered before the UI camera
            // exists.
            MessengerHub = messengerHub;
            AssetLoadedMsgSubscription = MessengerHub.Subscribe<AssetLoadedMsg>(HandleAssetLoadedMsg);
            AssetUnloadedMsgSubscription = MessengerHub.Subscribe<AssetUnloadedMsg>(HandlerAssetUnloadedMsg);
            AssetProvider = assetProvider;
        }

        public Task Init()
        {
            return Task.StartCoroutineAsTask(Co_Init(), string.Empty);
        }

        private IEnumerator Co_Init()
        {
			// The camera asset must be loaded and registered before Instantiate can create it by
			// name.
			yield return AssetProvider.LoadAssetAsync("UICamera", LOADER_ID).WaitInCoroutine();
            yield return AssetProvider.AssetLoader.WaitForRegister("UICamera");

			UICameraObject = AssetProvider.Instantiate("UICamera", GetType());
			UICamera = UICameraObject.GetComponent<Camera>();

			// Gives the camera to screens registered before the camera existed. Screens loaded
			// later get it in HandleAssetLoadedMsg.
			foreach (var screenByLoaderId in LoadedScreensByLoaderId)
			{
				foreach (var screen in screenByLoaderId.Value)
				{
					foreach (var canvas in screen.Canvases)
					{
						canvas.worldCamera = UICamera;
					}
				}
			}
        }

        /// <summary>
        /// This method is event triggered when a UI asset is loaded, so we can handle it first.
        /// Then we can retrieve the instantiated gameObject from the message.
        /// </summary>
        public void HandleAssetLoadedMsg(AssetLoadedMsg msg)
        {
            GameObject uiRoot = msg.RootObject;
            string loaderId = msg.LoaderId;
            UIScreen screen = uiRoot.gameObject.GetComponent<UIScreen>();
            if (screen != null)
            {
                //Register this screen
                //NOTE: multiple screens can be registered for the same loaderId!
                List<UIScreen> newLoadedScreenList;
                // A loader id's list is created together with its first screen, so a stored list
                // is never empty.
                if (!LoadedScreensByLoaderId.TryGetValue(loaderId, out newLoadedScreenList))
                {
                    newLoadedScreenList = new List<UIScreen>();
                    LoadedScreensByLoaderId[loaderId] = newLoadedScreenList;
                }
                newLoadedScreenList.Add(screen);
                // One screen per asset id; a later load of the same asset id replaces the earlier
                // entry.
                LoadedScreensByAssetId[msg.AssetId] = screen;

                //Update this UI's camera
                foreach (var canvas in screen.Canvases)
                {
					canvas.worldCamera = UICamera;
                }
            }
        }

        /// <summary>
        /// Unloading any screen drops the whole list for its loader id, so every screen under that
        /// id is forgotten at once. A second unload under the same id only logs an error.
        /// </summary>
        private void HandlerAssetUnloadedMsg(AssetUnloadedMsg msg)
        {
            UIScreen screen = msg.GameObjectToUnload.GetComponent<UIScreen>();
            if (screen != null)
			{
				if (LoadedScreensByAssetId.ContainsKey(msg.AssetId))
				{
					LoadedScreensByAssetId.Remove(msg.AssetId);
				}

                if (LoadedScreensByLoaderId.ContainsKey(msg.LoaderId))
                {
                    LoadedScreensByLoaderId.Remove(msg.LoaderId);
                }
                else
                {
					Feedback.Error(LOG_TAG, String.Format("Screen: {0} was already unloaded!", msg.GameObjectToUnload.name));
                }

            }
        }

        /// <summary>
        /// This method is used to prepare an asset for later use. This is mostly necessary when you want to preload UIs.
        /// </summary>
        public GameObject PrepareUIForState(string loaderId)
        {
            // Lookup order is active, then prepared, then loaded, so a screen already instantiated
            // is returned and not instantiated again.
            if (ActiveScreensByLoaderId.ContainsKey(loaderId))
            {
                return ActiveScreensByLoaderId[loaderId].gameObject;
            }

            if (PreparedScreensByLoaderId.ContainsKey(loaderId))
            {
                return PreparedScreensByLoaderId[loaderId];
            }
            
            if( LoadedScreensByLoaderId.ContainsKey(loaderId))
            {
				List<UIScreen> multipleScreens = LoadedScreensByLoaderId[loaderId];
                // More than one loaded screen makes the choice ambiguous, so nothing is
                // instantiated and null is returned.
                if (multipleScreens.Count > 1)
                {
					Feedback.Error(LOG_TAG, String.Format("State: {0} has multiple ({1}) screens assigned ({2},{3},...)", loaderId, multipleScreens.Count, multipleScreens[0].gameObject.name, multipleScreens[1].gameObject.name));
                    return null;
                }

                UIScreen loadedScreen = multipleScreens[0];

                // Creates an instance by the loaded screen's name and parks it here until
                // ShowUIForState activates it.
                GameObject newScreen = AssetProvider.Instantiate(loadedScreen.name, GetType());

                PreparedScreensByLoaderId.Add(loaderId, newScreen);

                return newScreen;
            }

            // Also null when nothing was loaded for this loader id; the asset must be loaded
            // first.
            return null;
        }

        /// <summary>
        /// Prepares and shows the UI belonging to the given state.
        /// </summary>
        public void PreActivateUIGameObject(string loaderId)
        {
            // The returned task is not kept; the screen is shown as part of this call.
            ShowAndPrepareUIForState(loaderId);
        }

        /// <summary>
        /// This method actually adds a prepared (or not) UI to the list of active UIs.
        /// </summary>
        public Task ShowUIForState(string loaderId, string forcedScreenOrderId)
        {
            //If we have an active screen for this state, we don't need to show it again.
            if (ActiveScreensByLoaderId.ContainsKey(loaderId))
                return Task.EmptyTask;
            else if (PreparedScreensByLoaderId.ContainsKey(loaderId))
            {
                //Get prepared UI screen and activate it
                GameObject externallyActivatedScreen = PreparedScreensByLoaderId[loaderId];
                // From here on the screen is found only through ActiveScreensByLoaderId.
                PreparedScreensByLoaderId.Remove(loaderId);
                UIScreen screenComponent = externallyActivatedScreen.GetComponent<UIScreen>();
                screenComponent.Show();

                int insertIndex = 0;
                if (ActiveScreensInOrderOfCalling.Count > 0)
                {
                    //As a default, we get last screen currently shown
                    UIScreen insertAfterScreenInActiveCallList = ActiveScreensInOrderOfCalling[ActiveScreensInOrderOfCalling.Count - 1];

                    // A forced order id counts only if it names an active loader; otherwise the
                    // most recently called screen is looked up.
                    int insertAfterScreenInShowList =
                        (!string.IsNullOrEmpty(forcedScreenOrderId) && ActiveScreensByLoaderId.ContainsKey(forcedScreenOrderId))
                        ? ActiveScreensInOrderOfShowing.FindIndex(match => match == ActiveScreensByLoaderId[forcedScreenOrderId])
                        : ActiveScreensInOrderOfShowing.IndexOf(insertAfterScreenInActiveCallList);

                    // Both ordering lists must hold the same screens. A screen in the calling list
                    // but missing from the showing list throws here.
                    if (insertAfterScreenInShowList < 0)
                        throw new Exception("Did not find current screen. Unexpected error!");
                }

                //Insert at correct position
                ActiveScreensInOrderOfShowing.Insert(insertIndex, screenComponent);
                //Sort by screen orders
                ActiveScreensInOrderOfShowing.Sort((x, y) => x.ScreenOrder.CompareTo(y.ScreenOrder));

                // Appending keeps the most recently shown screen as the last element.
                ActiveScreensInOrderOfCalling.Add(screenComponent);

                ActiveScreensByLoaderId[loaderId] = screenComponent;
                // Depths are recomputed after the sort, since the showing order decides each
                // canvas distance.
                UpdateUIScreenPositions();
            }

            // Also reached when the loader id was neither active nor prepared; then nothing is
            // shown.
            return Task.EmptyTask;
        }

        /// <summary>
        /// Updates all active UI screen distances from camera, so they will be displayed in the correct 3D-distance.
        /// 
        /// NOTE: These positions should matter, when using ScreenSpaceCameraSetup UI render mode.
        /// </summary>
        private void UpdateUIScreenPositions()
        {
            // Earlier screens sit further away. Example: depths 100 and 50 give plane distances
            // 900 and 850, so the second draws in front.
            float nextDepth = furthermostCanvasDistance;
            foreach (var screen in ActiveScreensInOrderOfShowing)
            {
                nextDepth -= screen.depth;
                // The summed depths must stay below furthermostCanvasDistance. Reaching 1000
                // throws and leaves the remaining canvases unchanged.
                if (nextDepth <= 0)
                    throw new Exception("More stacked UIs displayed than space reserved. Either increase 'furthermostCanvasDistance'-constant, or add a dynamic solution!");

                foreach (var canvas in screen.Canvases)
                {
                    // Destroyed or unassigned canvases are skipped.
                    if (canvas != null)
                        canvas.planeDistance = nextDepth;
                }
            }
        }

        /// <summary>
        /// Instantiates and shows a UI. This is probably the most commonly user UI call while playing.
        /// </summary>
        public Task ShowAndPrepareUIForState(string loaderId, string forcedScreenOrderId = null)
        {
            // The returned object is not needed; ShowUIForState picks it up from
            // PreparedScreensByLoaderId. Nothing is shown if no screen was loaded for the id.
            PrepareUIForState(loaderId);
            return ShowUIForState(loaderId, forcedScreenOrderId);
        }

        /// <summary>
        /// Hides the UI which belongs to the given state.
        /// NOTE: Each state usually uses its own UIs, but some of them (like HUD-objects) are displayed in multiple states at the same time.
        /// </summary>
        /// <param name="loaderId">The State's unique ID is given as a loaderID.</param>
        public Task HideUIForState(string loaderId, bool actually_hide = true)
        {
            return Task.StartCoroutineAsTask(Co_HideUIForState(loaderId, actually_hide), string.Empty);
        }

        private IEnumerator Co_HideUIForState(string loaderId, bool actually_hide = true)
        {
            // Hiding a loader id with no active screen does nothing.
            if (ActiveScreensByLoaderId.ContainsKey(loaderId))
            {
                //Get screen
                UIScreen screen = ActiveScreensByLoaderId[loaderId];

                //Do UI's on_hide actions
                ////NOTE: Hide can be suppressed by the caller if he doesn't want any visual effect.
                if (actually_hide)
                {
                    // The hide effect finishes before the screen leaves the lists, so it keeps its
                    // position until then.
                    Task screenHideTask = screen.Hide();
                    screenHideTask.Start();
                    yield return screenHideTask.WaitInCoroutine();
                }

                //Remove from active list
                ActiveScreensInOrderOfCalling.Remove(screen);
                ActiveScreensInOrderOfShowing.Remove(screen);
                ActiveScreensByLoaderId.Remove(loaderId);

                // With actually_hide false the screen is still removed and released, only without
                // its hide effect.
                AssetProvider.Release(screen.gameObject, GetType());

                // Recomputed without the removed screen, so the screens behind it move closer by
                // its depth.
                UpdateUIScreenPositions();
            }
        }

        /// <summary>
        /// If we've already loaded an UI for a given state, we don't need to do it again
        /// </summary>
        /// <param name="loaderId">The state's unique ID is given by a loaderID.</param>
        public bool HasActiveUIForState(string loaderId)
        {
            return ActiveScreensByLoaderId.ContainsKey(loaderId);
        }

        /// <summary>
        /// Gets the UI object associated with the given loaderId.
        /// NOTE: Each state usually loads its own UIs, something which is freely interchanged. It is frequently needed to request the
        /// UI itself, for example for providing the UI a data model.
        /// </summary>
        public UIScreen GetActiveUIForState(string loaderId)
        {
            if (!ActiveScreensByLoaderId.ContainsKey(loaderId))
            {
                // The message reports whether the id is loaded or prepared, which tells a missing
                // show apart from a missing load.
                throw new InvalidOperationException("Trying to get UI for invalid state: " + loaderId + " Loaded" + LoadedScreensByLoaderId.ContainsKey(loaderId) + " Prepared" + PreparedScreensByLoaderId.ContainsKey(loaderId));
            }

            UIScreen uiScreen = ActiveScreensByLoaderId[loaderId];

            return uiScreen;
        }



        public void Dispose()
        {

            // Unsubscribing stops the handlers from changing the dictionaries after disposal.
            MessengerHub.Unsubscribe<AssetLoadedMsg>(AssetLoadedMsgSubscription);
            MessengerHub.Unsubscribe<AssetUnloadedMsg>(AssetUnloadedMsgSubscription);

            // Releases assets loaded under this system's own loader id, such as the UI camera.
            AssetProvider.UnloadByLoaderId(LOADER_ID);
        }
    }
}
