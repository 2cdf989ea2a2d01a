/*
 * Boots the game's services when the dependency container calls Initialize, then moves the game
 * state machine to the tap-to-start screen and on to the hideout overview. Initialize sets the
 * frame rate, screen resolution and connection-error handling, then starts Co_LoadSystems, which
 * yields on each step in turn. Each step wrapper starts a coroutine through TaskManager and
 * returns its YieldInstruction, so the next step waits for it to finish. GameSparks must be
 * available and authenticated before device data, balance, purchase and account requests are sent.
 * The static pause and availability flags link the pause handler with the availability event, and
 * the maintenance and version flags hold the sequence in Co_RetryDeviceData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation;
using UnityEngine;
using GameSparks.Api.Messages;
using GameSparks.Core;
using System.Linq;
using Happy.AutoBuildSystem;
using Facebook.Unity;
using Happy.Messages;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using Happy.Facebook;
using Zenject;


namespace Crashers
{
    /// <summary>
    /// Zenject calls Initialize once, after it has built the object and filled the [Inject] fields.
    /// Those fields are still null inside the constructor, so only constructor arguments can be
    /// used there.
    /// </summary>
    class SystemLoader : IInitializable
    {
        private const string LOG_TAG = "SystemLoader";
        /// <summary>
        /// Resource path handed to SettingsLoader.LoadSettings in Initialize; the loaded settings
        /// supply the build version written to the startup log.
        /// </summary>
        private string SETTINGS_PATH = "Settings";
        private const string HOST = "";
        private const string DEEP_LINK_URL = "";

        //Will get injected
        [Inject] private PopupSystemUtils PopupUtils = null;
        /// <summary>
        /// Field-injected, so these are set only after the constructor has run. PopupUtils drives
        /// the connection and version popups, and UserAccount, UnlockSystem and TimerHandler are
        /// passed on after the account has loaded.
        /// </summary>
        [Inject] private IBalanceDataProvider BalanceDataProvider = null;
        [Inject] private UserAccount UserAccount = null;
        [Inject] private IUnlockSystem<UnlockId> UnlockSystem = null;
        [Inject] private UI_TimerHandler TimerHandler = null;
        [Inject] private FyberHandler FyberHandler = null;


        //The Dependencies
        private LocalAssetBundleManager LocalAssetBundleManager = null;
        /// <summary>
        /// Every server round trip in this class goes through this object, either its fetch
        /// coroutines or Co_PublishMessageAndAwaitResponse, which takes separate success and
        /// failure callbacks.
        /// </summary>
        private GameSparksUtil GameSparksUtil;
        private FacebookService FacebookService = null;
        private IAssetProvider AssetProvider = null;
        private IAudioController AudioController = null;
        private IEveryplayHandler EveryplayHander = null;
        private IUISystem UISystem = null;

        //The data we load in the beginning
        private string BundleUrl = null;
        /// <summary>
        /// Shared with FacebookUtils and used to publish the game-state change messages at the end
        /// of loading.
        /// </summary>
        private IHappyMessengerHub MessageHub = null;

        //Telemetry
        private Crashers.Telemetry.INudge Nudge;

        /// <summary>
        /// Built in the constructor from MessageHub and FacebookService rather than injected.
        /// </summary>
        private FacebookUtils FacebookUtils;
        private NotificationUtils NotificationUtils;

        /// <summary>
        /// Cleared when the server rejects the client or save-game version. While it is false,
        /// Co_RetryDeviceData keeps the boot sequence waiting.
        /// </summary>
        private bool m_isVersionUpToDate = true;
        /// <summary>
        /// Last pause state seen by OnApplicationPause, so repeated notifications with the same
        /// value are ignored.
        /// </summary>
        private static bool Paused = false;

        TimedOfferDataContainer TimedOfferDataContainer;

        /// <summary>
        /// Set when the device-data reply reports maintenance. The retry flag below is set when the
        /// player taps the maintenance popup, and Co_RetryDeviceData resends only when both are
        /// true.
        /// </summary>
        bool m_maintenanceMode = false;
        bool m_retryMaintenanceMode = false;

        /// <summary>
        /// Co_AuthenticateGameCentre spins until this is true. It is set by the not-authenticated
        /// branch or by either connect callback.
        /// </summary>
        bool m_GCAuthAttemptsFinished = false;
        HappyMessageSubscriptionToken GCConnectSuccessToken = null;
        HappyMessageSubscriptionToken GCConnectFailureToken = null;
        /// <summary>
        /// Set on resume when GameSparks availability changed during the pause. The next
        /// "unavailable" event then delays the popup by four seconds instead of showing it at once.
        /// </summary>
        public static bool SkipConnectionError = false;
        /// <summary>
        /// Last value reported by the GameSparksAvailable event, compared with GS.Available after a
        /// resume and before the delayed popup.
        /// </summary>
        private static bool GSAvailable = false;

        bool LogInDone = false;
        //Constructor

        public SystemLoader(GameSparksUtil gameSparksUtil, FacebookService facebookService, IAssetProvider assetProvider, IAudioController audioController, IUISystem uiSystem, IHappyMessengerHub messageHub, IEveryplayHandler everyplayHandler, Crashers.Telemetry.INudge nudge, NotificationUtils notificationUtils, LocalAssetBundleManager localAssetBundleManager, TimedOfferDataContainer timedOfferDataContainer)
        {
            GameSparksUtil = gameSparksUtil;
            this.FacebookService = facebookService;
            AssetProvider = assetProvider;
            AudioController = audioController;
            UISystem = uiSystem;
            MessageHub = messageHub;
            EveryplayHander = everyplayHandler;
            Nudge = nudge;

            FacebookUtils = new FacebookUtils(MessageHub, FacebookService);

            NotificationUtils = notificationUtils;

            LocalAssetBundleManager = localAssetBundleManager;
            TimedOfferDataContainer = timedOfferDataContainer;

            // The handler is static, so the subscription does not hold this instance; it updates
            // only the static pause and connection flags.
            TaskManager.OnApplicationPause_NoMonoBehaviour += OnApplicationPause;
        }

        static SystemLoader()
        {

        }
        //Start will be called after all constructors are injected, this is like a virtual constructor
        public void Initialize()
        {
            Settings settings = SettingsLoader.LoadSettings(SETTINGS_PATH);

            Happy.Feedback_.Feedback.Info(LOG_TAG, "\n" + "********** Start Crashers - Build: " + settings.Version + " **********" + "\n");
            // Caps rendering at 30 frames per second for the whole session.
            Application.targetFrameRate = 30;
            // Hooked before loading starts, so losing the connection while loading already raises
            // the popup.
            HookConnectionErrorHandler();
            // Uses the first display's native size and its DPI rounded to the nearest integer.
            setResolution( Display.displays[0].systemWidth , Display.displays[0].systemHeight, Mathf.RoundToInt(Screen.dpi));

            // Runs as a coroutine, so Initialize returns at once and the drag-threshold code below
            // runs before loading has finished.
            TaskManager.StartRoutine( Co_LoadSystems() , "Co_LoadSystems");

            // Scales the drag threshold against a 160 dpi baseline: at 480 dpi, a threshold of 10
            // becomes 10 * 480 / 160 = 30. Screens at or below 160 dpi keep the default.
            // EventSystem.current must already exist here.
            if (Screen.dpi > 160f)
            {
                int val = EventSystem.current.pixelDragThreshold;
                EventSystem.current.pixelDragThreshold = (int)(val * Screen.dpi / 160f);
            }
        }
        private void AdjustResolutionForPerformance(ref int Width, ref int Height)
        {

        }

        /// <summary>
        /// Lowers the render size only on screens of at least 480 dpi. For example, 1440x2560
        /// passes both size checks and is halved to 720x1280. For 1080x1920, the width is not above
        /// 1080, so the height becomes 720 and the width becomes (int)(0.5625 * 720) = 405. Below
        /// 480 dpi the size is kept.
        /// </summary>
        public void setResolution(int systemWidth, int systemHeight, int systemDpi)
        {
            int Width = systemWidth;
            int Height = systemHeight;
            if (systemDpi >= 480)
            {
                if (systemWidth > 1080 && systemHeight >= 1080)
                {
                    Width /= 2;
                    Height /= 2;
                }
                else
                {
                    float aspect = (float)Width / (float)Height;
                    Height = 720;
                    Width = (int)(aspect * 720f);
                }
            }

            // Gets the width and height by reference, so it could change them before the
            // comparison below; its body leaves them as they are.
            AdjustResolutionForPerformance(ref Width, ref Height);

            // Screen.SetResolution is called only when the size actually changed, in fullscreen.
            if ((Width != systemWidth) || (Height != systemHeight))
            {
                Screen.SetResolution(Width, Height, true);
            }

            Debug.Log("RESOLUTION: " + systemWidth + "x" + systemHeight + " (dpi:" + systemDpi + ")  RESULT: " + Width + "x" + Height);
        }

        IEnumerator Co_LoadSystems()
        {

            Happy.Feedback_.Feedback.Log(LOG_TAG, "Co_LoadSystems");
            AudioController.LoadAudioController();

            Happy.Feedback_.Feedback.Log(LOG_TAG, "LoadAudioController done");
            EveryplayHander.Initialize();

            // GameSparks must report available before any authentication request is sent.
            yield return WaitForGameSparks();
            // The SDK is initialized before the login steps, because they branch on FB.IsLoggedIn.
            yield return InitializeFacebook();
            yield return GameSparksLogin();
            // If Facebook is logged in, runs ConnectGamesparksWithFacebook again after GameSparks
            // authentication.
            yield return LogInFacebook();
            yield return SendDeviceData();
            // Blocks here while the server reports maintenance or an outdated version or save
            // game.
            yield return RetryDeviceData();
            yield return FetchBalanceData();
            yield return FetchIAPData();
            // Not awaited; the app-link callback may fire later while loading continues.
            CheckApplink();
            yield return LoadAccount();
            // Runs after the account details have been fetched.
            UserAccount.CheckUnlocks();
            yield return NotificationsInit();
            yield return LocalAssetBundleManagerInit();

            yield return UISystem.Init().WaitInCoroutine();

			// Waits frame by frame while an Automation instance exists and asks for the wait.
			while ( Automation.Instance && Automation.Instance.WaitForAutomation () )
			{
				yield return null ;
			}

            HideLoadingIndicator();
            FyberHandler.Initialize();
            // Initialized only after the account, unlocks and UI are ready, with the shared hub,
            // unlock system, account and timer handler.
            TimedOfferDataContainer.Init(MessageHub, UnlockSystem, UserAccount, TimerHandler);

            // Each state message is published and then awaited, so the hideout overview is
            // requested only after tap-to-start has reported success.
            GotoGSMState<Crashers.GameStates.GameStateId> msgTapToStart = new GotoGSMState<Crashers.GameStates.GameStateId>(this, Crashers.GameStates.GameStateId.TapToStart);
            MessageHub.Publish(msgTapToStart);
            yield return msgTapToStart.WaitForSuccess();

            GotoGSMState<Crashers.GameStates.Menu.HideoutStateId> msgMenu = new GotoGSMState<Crashers.GameStates.Menu.HideoutStateId>(this, Crashers.GameStates.Menu.HideoutStateId.Overview, true);
            MessageHub.Publish(msgMenu);
            yield return msgMenu.WaitForSuccess();
        }

        /// <summary>
        /// After four seconds it clears the skip flag, then shows the popup only if both the SDK
        /// and the last availability event still say unavailable.
        /// </summary>
        private IEnumerator Co_DelayedGSAvailableTest()
        {
            yield return new WaitForSeconds(4.0f);

            SkipConnectionError = false;
            if (!GS.Available && !GSAvailable)
            {
                Debug.Log("DelayedGSAvailableTest");
                PopupUtils.ShowGSConnectionError("In");
            }
        }

        private void HookConnectionErrorHandler()
        {
            // When available, hides the popup and clears the skip flag. When unavailable, shows
            // the popup at once unless a recent resume set SkipConnectionError, in which case the
            // delayed check decides.
            GS.GameSparksAvailable += delegate (bool available)
            {
                if (available)
                {
                    PopupUtils.HideGSConnectionError();
                    SkipConnectionError = false;
                }
                else
                {
                    if (!SkipConnectionError)
                        PopupUtils.ShowGSConnectionError("In");
                    else
                    {
                        TaskManager.StartRoutine(Co_DelayedGSAvailableTest(), string.Empty);
                    }
                }
                // Stored after the popup decision, so OnApplicationPause and the delayed check
                // compare against the last reported value.
                GSAvailable = available;
            };
        }

        /// <summary>
        /// Acts only when the state changes from paused to resumed. If GS.Available then differs
        /// from the last event value, an availability event is likely due, so the skip flag softens
        /// its popup.
        /// </summary>
        private static void OnApplicationPause(bool paused)
        {
            if (Paused != paused)
            {
                Paused = paused;

                if (!Paused)
                {
                    if (GSAvailable != GS.Available)
                    {
                        SkipConnectionError = true;
                    }
                }
            }
        }

        /// <summary>
        /// Uses BundleUrl, which is filled only by the success callback in
        /// WaitForAssetBundleUrlRequest, so that request must finish first.
        /// </summary>
        private YieldInstruction WaitForAssetProviderInit()
        {

            return TaskManager.StartRoutine(AssetProvider.Initialize( BundleUrl ), string.Empty);
        }

        private YieldInstruction WaitForAssetBundleUrlRequest()
        {
            // The platform name is sent so the server can return the bundle URL for that platform.
            RequestAssetBundlesUrlMsg msg = new RequestAssetBundlesUrlMsg( this , Application.platform.ToString() );
            return TaskManager.StartRoutine( GameSparksUtil.Co_PublishMessageAndAwaitResponse<RequestAssetBundlesUrlMsg, RequestAssetBundlesUrlMsg.Success, RequestAssetBundlesUrlMsg.Failure>( msg, success => { BundleUrl = success.AssetBundleUrl; }, failure => {Happy.Feedback_.Feedback.Error( LOG_TAG, "Failed to get asset bundle URLs from server" ); throw new NotImplementedException( "WTF Popup" ); } ), string.Empty);
        }

        private YieldInstruction WaitForGameSparks()
        {
            return TaskManager.StartRoutine(Co_WaitForGameSparks(), string.Empty);
        }

        /// <summary>
        /// The outer loop repeats until GameSparks is available. Each attempt waits on
        /// GameSparksUtil's coroutine, and if more than five real-time seconds pass, it resets GS
        /// and abandons that attempt. realtimeSinceStartup is not affected by time scale.
        /// </summary>
        IEnumerator  Co_WaitForGameSparks()
        {
            int timeout = 5;
            // If the timeout triggers we reset GS assuming that something is wrong! -> Loading Bar hang?!

            while (!GameSparks.Core.GS.Available)
            {
                float startTime = Time.realtimeSinceStartup;
                Task waitForGameSparksTask = Task.StartCoroutineAsTask(GameSparksUtil.Co_WaitForGameSparks(), string.Empty);
                while (!waitForGameSparksTask.IsCompleted)
                {
                    if (Time.realtimeSinceStartup - startTime > timeout)
                    {
                        Happy.Feedback_.Feedback.Warning(LOG_TAG, "Gamesparks init timed out, resetting...");
                        GS.Reset();
                        break;
                    }
                    yield return null;
                }
                if (!GameSparks.Core.GS.Available)
                {
                    Happy.Feedback_.Feedback.Error(LOG_TAG, "Gamesparks init failed, trying again");
                    // Shown after each failed attempt; the loop then starts another attempt
                    // straight away.
                    ShowConnectionErrorMessage();
                }
            }
            yield return null;
        }

        private YieldInstruction GameSparksLogin()
        {
            return TaskManager.StartRoutine(Co_GameSparksLogin(), "Co_GameSparksLogin");
        }

        /// <summary>
        /// The first attempt uses the Facebook connect call if the SDK is logged in and device auth
        /// otherwise. Later attempts use LoginWithFacebookAndConnectToGamesparks instead, and
        /// repeat until GS.Authenticated is true, showing the connection message after each
        /// failure.
        /// </summary>
        private IEnumerator Co_GameSparksLogin()
        {
            // Raises the GameSparks request timeout to 60 seconds before the authentication
            // requests go out.
            GameSparks.Core.GS.GSPlatform.RequestTimeoutSeconds = 60;

            Happy.Feedback_.Feedback.Log(LOG_TAG, "GS Auth started: " + GS.Authenticated + " Avail: " + GS.Available);
            if (FB.IsLoggedIn)
            {
                Happy.Feedback_.Feedback.Log(LOG_TAG, "Facebook is logged in - start FB Connect");
                Task facebookLoginTask = FacebookUtils.ConnectGamesparksWithFacebook();
                yield return facebookLoginTask.WaitInCoroutine();
            }
            else
            {
                Happy.Feedback_.Feedback.Log( LOG_TAG , "Facebook is not logged in - start Device Auth" );
                yield return TaskManager.StartRoutine( AuthenticateDevice() , "Co_AuthenticateDevice"  );
            }

            while (!GS.Authenticated)
            {
                if (FB.IsLoggedIn)
                {
                    Happy.Feedback_.Feedback.Log(LOG_TAG, "Facebook is logged in - start FB Connect");
                    Task facebookLoginTask = FacebookUtils.LoginWithFacebookAndConnectToGamesparks();
                    yield return facebookLoginTask.WaitInCoroutine();
                }
                else
                {
                    Happy.Feedback_.Feedback.Log( LOG_TAG , "Facebook is not logged in - start Device Auth" );
                    yield return TaskManager.StartRoutine( AuthenticateDevice() , "Co_AuthenticateDevice"  );
                }

                if (GS.Authenticated)
                {
                    HideConnectionErrorMessage();
                    Happy.Feedback_.Feedback.Log(LOG_TAG, "GS Authenticated Success!");
                }
                else
                {
                    Happy.Feedback_.Feedback.Error(LOG_TAG, "GS is not authenticated!");
                    ShowConnectionErrorMessage();
                }
            }

            Happy.Feedback_.Feedback.Log(LOG_TAG, "GS Authenticated Ended!");
        }

        /// <summary>
        /// Returns the request enumerator without starting it, so callers must run it through
        /// TaskManager. On failure it only logs, which leaves GS.Authenticated false, so the login
        /// loop tries again.
        /// </summary>
        private IEnumerator AuthenticateDevice()
        {
            return GameSparksUtil.Co_PublishMessageAndAwaitResponse<DeviceAuthenticationMsg, DeviceAuthenticationMsg.Success, DeviceAuthenticationMsg.Failure>(
                new DeviceAuthenticationMsg(this), msg =>
                { 
                    // Nudge has to sign in AFTER gamesparks!
                    Nudge.SignIn(msg.UserId);
                }, 
                msg =>
                {
                    Happy.Feedback_.Feedback.Error(LOG_TAG, "Failed to Authenticate with GameSparks");
                });
        }

        /// <summary>
        /// A successful reply carrying the maintenance flag enters maintenance mode and shows its
        /// popup. A failure of one of the four version or save-game types marks the client outdated
        /// and shows the store popup. Any other failure type is only passed over, and loading
        /// continues.
        /// </summary>
        private IEnumerator Co_SendDeviceData()
        {
            return GameSparksUtil.Co_PublishMessageAndAwaitResponse<SendDeviceDataMsg, SendDeviceDataMsg.Success, SendDeviceDataMsg.Failure>(
            new SendDeviceDataMsg(this),
            msg =>
            {
                if (msg.Maintenance)
                {
                    m_maintenanceMode = true;

                    ShowMaintenancePopup(msg.Message);
                    HideConnectionErrorMessage();
                    HideLoadingIndicator();
                }
            },
            msg =>
            {
                if (msg.ErrorType == SendDeviceErrorType.VersionOutdated || msg.ErrorType == SendDeviceErrorType.VersionTooHigh || msg.ErrorType == SendDeviceErrorType.SaveGameOutdated || msg.ErrorType == SendDeviceErrorType.SaveGameTooHigh)
                {
                    m_isVersionUpToDate = false;
                    ShowOutdatedVersionPopup();
                    HideConnectionErrorMessage();
                    HideLoadingIndicator();
                    Happy.Feedback_.Feedback.Error(LOG_TAG, "Failed to send device data to GameSparks.");
                }
            });
        }

        /// <summary>
        /// Polls once per frame. Both flags are cleared before the resend, so if the server still
        /// reports maintenance, the success callback sets maintenance mode again and the loop waits
        /// for another tap.
        /// </summary>
        private IEnumerator Co_RetryDeviceData()
        {
            while (!m_isVersionUpToDate || m_maintenanceMode)
            {
                if (m_maintenanceMode && m_retryMaintenanceMode)
                {
                    m_maintenanceMode = false;
                    m_retryMaintenanceMode = false;

                    yield return TaskManager.StartRoutine(Co_SendDeviceData(), "Co_SendDeviceData");
                }
                else
                {
                    yield return null;
                }
            }
        }

        private YieldInstruction NotificationsInit()
        {
            return TaskManager.StartRoutine( NotificationUtils.Co_Init() , string.Empty);
        }

        private YieldInstruction LocalAssetBundleManagerInit()
        {
            return TaskManager.StartRoutine( this.LocalAssetBundleManager.Co_Init() , string.Empty);
        }


        private YieldInstruction FetchBalanceData()
        {
            return TaskManager.StartRoutine(GameSparksUtil.Co_FetchBalanceDataFromGS() , string.Empty);
        }
        private YieldInstruction FetchIAPData()
        {
            return TaskManager.StartRoutine(GameSparksUtil.Co_FetchInAppPurchaseItemList(), string.Empty);
        }

        private YieldInstruction LoadAccount()
        {
            return TaskManager.StartRoutine(Co_LoadAccount(), string.Empty);
        }

        /// <summary>
        /// The local flag is captured by the success lambda. Each failure shows the connection
        /// message and sends the request again straight away, so this returns only once details
        /// have arrived.
        /// </summary>
        private IEnumerator Co_LoadAccount()
        {
            bool accountLoaded = false;
            while (!accountLoaded)
            {
                yield return TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<RequestAccountDetailsMsg, RequestAccountDetailsMsg.Success, RequestAccountDetailsMsg.Failure>(
                    new RequestAccountDetailsMsg(this),
                    success =>
                    {
                        accountLoaded = true;
                    },
                    failure =>
                    {
                        Debug.Log("Failed to get account details from GameSparks");
                        ShowConnectionErrorMessage();
                    }),
                    string.Empty);
            }

            HideConnectionErrorMessage();
        }

        private YieldInstruction AuthenticateGameCentre()
        {
            return TaskManager.StartRoutine( Co_AuthenticateGameCentre() , string.Empty);
        }

        /// <summary>
        /// If the local user is not authenticated, the finished flag is already true, so the wait
        /// loop ends right after the signature request. Otherwise it waits for ConnectSuccess or
        /// ConnectFailure.
        /// </summary>
        private IEnumerator Co_AuthenticateGameCentre()
        {
                m_GCAuthAttemptsFinished = false;
                //The GC service is only for iOS and the first to run, if not authenticated before
                if (Social.localUser.authenticated)
                {
                    //The local User is already authenticated
                    Happy.Feedback_.Feedback.Log("GameCentre" , "Already authenticated with GC try to hook up with GameSparks");
                }
                else
                {
                    Debug.LogWarning("Unity failed to Authenticate user at startup or they do not use Game centre.");
                    m_GCAuthAttemptsFinished = true;
                }
               

                // Subscribed before the signature request, so a reply that arrives during that
                // call still reaches the handlers.
                GCConnectSuccessToken = MessageHub.Subscribe<GameCentreConnectMsg.Success>(ConnectSuccess);
                GCConnectFailureToken = MessageHub.Subscribe<GameCentreConnectMsg.Failure>(ConnectFailure);

                GameCentreCommunicator.RequestSignature(MessageHub);

                while (!m_GCAuthAttemptsFinished)
                {
                    yield return null;
                }
        }

        private void AuthenticationCallback(bool success)
        {
        }

        /// <summary>
        /// Both outcomes unsubscribe both tokens and end the wait in Co_AuthenticateGameCentre.
        /// </summary>
        private void ConnectSuccess(GameCentreConnectMsg.Success msg)
        {
            Debug.Log("GameCentre Connected To GameSparks..." + msg.Response);
            MessageHub.Unsubscribe<GameCentreConnectMsg.Success>(GCConnectSuccessToken);
            MessageHub.Unsubscribe<GameCentreConnectMsg.Failure>(GCConnectFailureToken);
            DisconnectGameCentreEvents();
            m_GCAuthAttemptsFinished = true;

        }
        void ConnectFailure(GameCentreConnectMsg.Failure msg)
        {
            Debug.Log("Error Authenticating GameSparks With GameCentre " + '\n' + msg.Response);
            MessageHub.Unsubscribe<GameCentreConnectMsg.Success>(GCConnectSuccessToken);
            MessageHub.Unsubscribe<GameCentreConnectMsg.Failure>(GCConnectFailureToken);
            DisconnectGameCentreEvents();
            m_GCAuthAttemptsFinished = true;
        }

        void DisconnectGameCentreEvents()
        {
            MessageHub.Unsubscribe<GameCentreConnectMsg.Success>(GCConnectSuccessToken);
            MessageHub.Unsubscribe<GameCentreConnectMsg.Failure>(GCConnectFailureToken);
        }

        // NOTE: new starting point for FB. NEVER call directly, MUST call through TaskManager.
        private YieldInstruction InitializeFacebook()
        {
            return TaskManager.StartRoutine( Co_InitializeFacebook() , string.Empty);
        }

        // Init the Facebook SDK and wait for it to call back
        private IEnumerator Co_InitializeFacebook()
        {
            // Cleared before Init, so no app-link URL from before is kept.
            FacebookService.ApplinkUrl = string.Empty;
            
            bool facebookInitialized = false;
            // Both callbacks set the flag, so a failed SDK init is only logged and loading
            // continues.
            FacebookService.Init( () =>
            {
                facebookInitialized = true;
                Happy.Feedback_.Feedback.Log("Facebook", "initialization successful");
            }, (string error) => {
                facebookInitialized = true;
                Happy.Feedback_.Feedback.Log("Facebook", "initialization failed: " + error);
            });
            
            while (!facebookInitialized)
            {
                yield return null;
            }
        }

        private YieldInstruction SendDeviceData()
        {
            return TaskManager.StartRoutine(Co_SendDeviceData(), "Co_SendDeviceData");
        }

        private YieldInstruction RetryDeviceData()
        {
            return TaskManager.StartRoutine(Co_RetryDeviceData(), "Co_RetryDeviceData");
        }

        private YieldInstruction LogInFacebook()
        {
            return TaskManager.StartRoutine( Co_LogInFacebook() , string.Empty);
        }
        // This will connect the Facebook account to GameSparks, after completion the player is logged in and the game can start.
        private IEnumerator Co_LogInFacebook()
        {
            if ( FB.IsLoggedIn )
            {
                Task facebookLoginTask = FacebookUtils.ConnectGamesparksWithFacebook();
                yield return facebookLoginTask.WaitInCoroutine();
            }
        }

        /// <summary>
        /// These UI helpers do nothing while UI_Main has no instance, for example before the main
        /// UI exists.
        /// </summary>
        private void ShowConnectionErrorMessage()
        {
            if (UI_Main.Instance == null)
            {
                return;
            }

            UI_Main.Instance.NoConnectionMessage.SetActive(true);
        }

        private void HideConnectionErrorMessage()
        {
            if (UI_Main.Instance == null)
            {
                return;
            }

            UI_Main.Instance.NoConnectionMessage.SetActive(false);
        }

        private void HideLoadingIndicator()
        {
            if (UI_Main.Instance == null)
            {
                return;
            }

            UI_Main.Instance.LoadingIndicator.SetActive(false);
        }

        /// <summary>
        /// Acts only in maintenance mode: it hides the popup and sets the retry flag that
        /// Co_RetryDeviceData polls.
        /// </summary>
        private void MaintenanceTap()
        {
            if (m_maintenanceMode)
            {
                m_retryMaintenanceMode = true;
                HideOutdatedVersionPopup();
            }
        }

        private void ShowMaintenancePopup(GSData message)
        {
            // true selects the maintenance variant, with the server message and MaintenanceTap as
            // its callback; the outdated-version variant below passes false, no message and
            // OpenStorePage.
            PopupUtils.ShowGSVersionChangedError(true, MaintenanceTap, message);
        }

        private void ShowOutdatedVersionPopup()
        {
            PopupUtils.ShowGSVersionChangedError(false, OpenStorePage, null);
        }

        private void HideOutdatedVersionPopup()
        {
            PopupUtils.HideGSVersionChangedError();
        }

        /// <summary>
        /// Logs the path of any app link received and, for the "/test" path, each query key and
        /// value; errors are only logged.
        /// </summary>
        public void CheckApplink()
        {
            FacebookService.GetAppLinkData(
            (string fullUrl, string path, Dictionary<string, string> args) => {
                Happy.Feedback_.Feedback.Log("Facebook", "path: " + path);
                if (path == "/test")
                {
                    foreach (KeyValuePair<string, string> item in args)
                        Happy.Feedback_.Feedback.Log("Facebook", "received query: " + item.Key + "=" + item.Value);
                }
            },
            error => Happy.Feedback_.Feedback.Log("Facebook", "an error occured: " + error)
            );
        }

        /// <summary>
        /// Callback of the outdated-version popup; it opens the store listing through
        /// Application.OpenURL.
        /// </summary>
        public void OpenStorePage()
        {
            Application.OpenURL("market://details?id=com.quavetix.crashers");
        }
}
}
