/*
 * Drives the start screen. On show it uses the platform account name, the name-entry form or the
 * tap prompt. Players either type a name (SendName) or log in with Facebook (LoginWithFacebook),
 * and both routes publish a ChangePlayerNameMsg whose Success or Failure reply is handled here.
 * Hide does not finish until Continue sets MayContinue. Update mirrors the Facebook login state
 * every frame and keeps the continue button enabled once the tap prompt is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Foundation;
using Happy.Messages;
using Happy.UI;
using Happy.Facebook;
using Happy.Localization;

using UnityEngine.SceneManagement;
using GameSparks;

using Zenject;

namespace Crashers {
  public class UI_TapToStart : UIScreen {

    public GameObject FacebookLoginStatus;
    public GameObject FacebookLoginStatus_secondary;

    [SerializeField]
    private CanvasGroup PlayerNameInputControls;
    [SerializeField]
    private HappyText UserId;
    [SerializeField]
    private CanvasGroup TapInstruction;
    [SerializeField]
    private CanvasGroup FacebookBtn;
    [SerializeField]
    private HappyInputField PlayerNameInputField;
    [SerializeField]
    private Button ContinueButton;

    [Inject]
    UserAccount UserAccount = null;
    [Inject]
    IHappyMessengerHub MessageHub = null;
    [Inject]
    IUnlockSystem<UnlockId> UnlockSystem = null;
    [Inject]
    FacebookService FacebookService = null;
    [Inject]
    GameSparksUtil GSUtils = null;
    [Inject]
    PopupSystemUtils PopupUtils = null;
    [Inject]
    IAssetProvider AssetProvider;
    [Inject]
    ILocalizationService LocalizationService;
    [Inject]
    NotificationUtils NotificationUtils;


    private FacebookUtils FacebookUtils;
    /// <summary>
    /// Gate polled by Co_Hide; once Continue sets it, nothing here clears it.
    /// </summary>
    private bool MayContinue;
    /// <summary>
    /// While true, Update makes ContinueButton interactable every frame, overriding any false value
    /// set elsewhere.
    /// </summary>
    private bool TapToContinueInteractable = false;
    /// <summary>
    /// True once the PlayerNameSet unlock exists, which HandleSuccess grants after a successful
    /// name change.
    /// </summary>
    private bool IsNameSet { get { return UnlockSystem.IsUnlocked(UnlockId.PlayerNameSet); } }
    /// <summary>
    /// Set by either Facebook login callback, or directly when already logged in; Co_LogInFacebook
    /// polls it each frame.
    /// </summary>
    private bool LogInDone = false;

    public override void Show() {
      base.Show();

      // A signed-in platform user supplies the name directly. Otherwise, only while no name is
      // set, the name form is shown and the animator, tap prompt, continue and Facebook buttons
      // are disabled or hidden; with a name already set neither branch runs.
      if (Social.localUser.authenticated) {
        MessageHub.Publish(new ChangePlayerNameMsg(this, Social.localUser.userName, false));
        UserAccount.PlayerName = Social.localUser.userName;
      }
      else if (!IsNameSet) {
        PlayerNameInputControls.interactable = true;
        PlayerNameInputControls.alpha = 1;
        PlayerNameInputControls.blocksRaycasts = true;
        MainAnimator.enabled = false;
        TapInstruction.alpha = 0f;
        ContinueButton.interactable = false;

        FacebookBtn.interactable = false;
        FacebookBtn.alpha = 0f;
      }
      // Runs in every case: the localized label, then ": ", then the GameSparks user name.
      UserId.text = LocalizationService.GetLocalizedText("UI_Options_CSID") + ": " + DebugCanvas.GameSparksUserName;
    }

    /// <summary>
    /// Loads the one-button popup under a key built from this screen's instance ID and waits until
    /// it is registered. It then instantiates the popup with the given text ID as message and ERROR
    /// as title; its first button plays Out and closes it.
    /// </summary>
    public IEnumerator ShowGenericError(string error_reason) {
      yield return AssetProvider.LoadAssetAsync("UI_Popup_1ButtonText", GetInstanceID().ToString()).WaitInCoroutine();
      yield return AssetProvider.AssetLoader.WaitForRegister("UI_Popup_1ButtonText");

      Scene scene = SceneManager.GetSceneByName("UI_Popup_1ButtonText");
      GameObject go = AssetProvider.Instantiate("UI_Popup_1ButtonText", GetType());
      UIPopupButtonText myPopup = go.GetComponent<UIPopupBase>() as UIPopupButtonText;

      myPopup.Message.TextID = error_reason;
      myPopup.Title.TextID = "ERROR";

      myPopup.MainAnimator.SetBool("In", true);
      myPopup.MainAnimator.Play("In");

      myPopup.Buttons[0].onClick.AddListener(() => {
              myPopup.MainAnimator.SetBool("In", false);
              myPopup.MainAnimator.Play("Out");
              myPopup.Close();
            });
    }

    public void SendName() {
      // Only an exactly empty field is rejected; any other text, spaces included, is sent, and the
      // form stays disabled until HandleFailure re-enables it.
      if (string.Empty.Equals(PlayerNameInputField.text)) {
        StartCoroutine(ShowGenericError("UI_INVALIDNAME") );
        return;
      }

      PlayerNameInputControls.interactable = false;
      SendChosenPlayerName(PlayerNameInputField.text);
    }

    public void LoginWithFacebook() {
      // A new FacebookUtils is made on each call, and LogInDone is reset so Co_LogInFacebook first
      // logs out any existing session; all prompts stay hidden until the login callbacks restore
      // them.
      FacebookUtils = new FacebookUtils(MessageHub, FacebookService);
      LogInDone = false;

      PlayerNameInputControls.interactable = false;
      PlayerNameInputControls.alpha = 0f;
      MainAnimator.enabled = false;
      TapInstruction.alpha = 0f;
      ContinueButton.interactable = false;
      TapToContinueInteractable = false;

      FacebookBtn.interactable = false;
      FacebookBtn.alpha = 0f;

      TaskManager.StartRoutine(Co_LogInFacebook());
    }

    private IEnumerator Co_LogInFacebook() {
      // An existing session is logged out and GameSparks disconnected, then the loop waits frame
      // by frame until the SDK reports logged out before a new login starts.
      if (Facebook.Unity.FB.IsLoggedIn && !LogInDone) {
        Task facebookLogoutTask = FacebookUtils.LogoutWithFacebookAndDisconnectGamesparks();
        yield return facebookLogoutTask.WaitInCoroutine();
        while (Facebook.Unity.FB.IsLoggedIn) {
          yield return null;
        }
      }

      FacebookUser User = null;
      if (!Facebook.Unity.FB.IsLoggedIn) {
        FacebookService.Login(
          (user) => {
            LogInDone = true;
            User = user;
          },
          (error) => {
            LogInDone = true;

            if (!IsNameSet && !Social.localUser.authenticated) {
              PlayerNameInputControls.interactable = true;
              PlayerNameInputControls.alpha = 1;
            }
            else {
              MainAnimator.enabled = true;
              TapInstruction.alpha = 1f;
              TapToContinueInteractable = true;

              FacebookBtn.interactable = true;
              FacebookBtn.alpha = 1f;
            }
          }
        );
      }
      else { LogInDone = true; }

      while (!LogInDone) {
        yield return null;
      }

      if (Facebook.Unity.FB.IsLoggedIn) {
        // Connect to Gamesparks 
        Task facebookLoginTask = FacebookUtils.ConnectGamesparksWithFacebook();
        yield return facebookLoginTask.WaitInCoroutine();

        bool accountLoaded = false;
        // Both replies set accountLoaded, so the loop ends after the first answer; only success
        // moves the menu state to the hideout overview.
        while (!accountLoaded) {

          yield return TaskManager.StartRoutine(
            GSUtils.Co_PublishMessageAndAwaitResponse<RequestAccountDetailsMsg, RequestAccountDetailsMsg.Success, RequestAccountDetailsMsg.Failure>(
              new RequestAccountDetailsMsg(this),
              (success) => {
                accountLoaded = true;
                MessageHub.Publish(new GotoGSMState<Crashers.GameStates.Menu.HideoutStateId>(this, Crashers.GameStates.Menu.HideoutStateId.Overview));
              },
              (failure) => {
                accountLoaded = true;
              }
            )
          );
        }

        // A user from the login callback has its first name sent as the player name; without one
        // the screen continues directly.
        if (User != null) {
          SendChosenPlayerName(User.FirstName);
        }
        else {
          ContinueButton.interactable = true;
          PlayerNameInputControls.interactable = false;
          Continue();
        }
      }
    }

    void SendChosenPlayerName(string chosenPlayerName) {
      // Handlers are subscribed before publishing so the reply has a listener when it arrives.
      MessageHub.Subscribe<ChangePlayerNameMsg.Success>(HandleSuccess);
      MessageHub.Subscribe<ChangePlayerNameMsg.Failure>(HandleFailure);


      MessageHub.Publish(new ChangePlayerNameMsg(this, chosenPlayerName, false));
      ContinueButton.interactable = false;
      PlayerNameInputControls.interactable = false;
    }

    void HandleSuccess(ChangePlayerNameMsg.Success message) {
      //Continue
      Continue();
      // An unlock error is only logged, so the player name below is still stored.
      try {
        UnlockSystem.Unlock(UnlockId.PlayerNameSet);
      }
      catch (System.Exception e) {
        Debug.LogWarning("UI_TapToStart HandleSuccess Unlock | " + e.Message);
      }

      UserAccount.PlayerName = message.PlayerName;
    }

    void HandleFailure(ChangePlayerNameMsg.Failure message) {
      // Re-enables the form so the player can submit another name.
      PlayerNameInputControls.interactable = true;
    }

    #region UIScreen Members

    public override Task Hide() {
      // The returned task completes only after Co_Hide has waited for Continue and the base hide
      // has finished.
      return Task.StartCoroutineAsTask(Co_Hide(), string.Empty);
    }

    System.Collections.IEnumerator Co_Hide() {
      MainAnimator.enabled = true;
      MainAnimator.SetTrigger("TapToStart");

      // Polls at end of frame until Continue is called, while the TapToStart trigger set above
      // plays.
      while (!MayContinue) {
        yield return new WaitForEndOfFrame();
      }

      NotificationUtils.SendCachedNotification();

      PlayerNameInputControls.interactable = false;
      PlayerNameInputControls.alpha = 0f;

      Task baseHideTask = base.Hide();
      baseHideTask.Start();
      yield return baseHideTask.WaitInCoroutine();
    }

    public void Continue() {
      MayContinue = true;
    }

    void Update() {
      // Both status objects follow the SDK login state each frame.
      if (Facebook.Unity.FB.IsLoggedIn) {
        FacebookLoginStatus.SetActive(true);
        FacebookLoginStatus_secondary.SetActive(true);

      }
      else {
        FacebookLoginStatus.SetActive(false);
        FacebookLoginStatus_secondary.SetActive(false);
      }

      if (TapToContinueInteractable)
        ContinueButton.interactable = true;

    }

    #endregion
  }
}
