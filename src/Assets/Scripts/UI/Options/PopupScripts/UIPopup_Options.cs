/*
 * Drives an options popup. On Init it maps option names to buttons, sets each toggle's localized
 * label from the stored options, the Facebook login state and the notification state, and fills
 * the user id line. Toggle requests arrive by name through ToogleOptionStateByName. Most of them
 * flip one setting on a copy of UserAccount.OptionsSettings, write the copy back and relabel the
 * button. Facebook login and logout run as chained coroutines that end in Co_ChangeAccounts, which
 * reloads account details while the CanvasGroup is locked. Close publishes and saves the settings,
 * and Update auto-scrolls whichever info panel setContent selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation;
using Happy.Localization;
using Crashers;
using Happy.Messages;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Happy.UI;
using Happy.Facebook;
using UnityEngine.SocialPlatforms;

namespace Crashers
{
    public class UIPopup_Options : UIPopupBase
    {
        /// <summary>
        /// Read once in Awake and copied as it is into CreditsText.
        /// </summary>
        [SerializeField]
        private TextAsset CreditsTextAsset;

        // Attributes
        [SerializeField]
        private HappyText UserId;

        [SerializeField]
        private HappyButton BtnAbout;

        [SerializeField]
        private HappyButton BtnEula;

        [SerializeField]
        private HappyButton BtnTerms;

        [SerializeField]
        private HappyButton BtnCredits;

        [SerializeField]
        private HappyButton BtnMusic;

        [SerializeField]
        private HappyButton BtnSoundEffects;

        [SerializeField]
        private HappyButton BtnEveryplay;

        [SerializeField]
        private HappyButton BtnFacebook;

        [SerializeField]
        private HappyButton BtnNotifications;

        [SerializeField]
        private HappyButton BtnAutoLaneCentre;

        /// <summary>
        /// Calibration sub-popup that ShowInputCalibrationPopup activates and hands the current
        /// OptionsSettings object to.
        /// </summary>
        [SerializeField]
        private InputLagCalibrator InputCalibrationPopupPro;

        [SerializeField]
        private Slider InputCompensationSlider;

        [SerializeField]
        private HappyText InputCompensationText;

        [SerializeField]
        private HappyText CreditsText;

        [SerializeField]
        private GameObject content2;

        /// <summary>
        /// contentTitles and contentP are read with the same index in setContent and
        /// UpdateContentScroll, so contentP needs at least as many entries as contentTitles.
        /// </summary>
        [SerializeField]
        private GameObject[] contentTitles;

        [SerializeField]
        private RectTransform[] contentP;

        // Zenject references
        [Inject]
        private UserAccount UserAccount;

        [Inject]
        private Happy.Messages.IHappyMessengerHub MessengerHub;

        [Inject]
        private IAudioController AudioController;

        [Inject]
        private IEveryplayHandler EveryplayHandler;

        [Inject]
        private Happy.Facebook.FacebookService FacebookService;

        [Inject]
        private NotificationUtils NotificationUtils;

        [Inject]
        private GameSparksUtil GSUtils;

        [Inject]
        private ILocalizationService LocalizationService;

        /// <summary>
        /// Set only by the success callback in Co_ChangeAccounts, where it ends the retry loop.
        /// </summary>
        private bool accountLoaded;

        /// <summary>
        /// Facebook user captured by the login callback in Co_LogInFacebook. Co_ChangeAccounts uses
        /// its FirstName for the rename request, and a null value skips that request.
        /// </summary>
        private FacebookUser User;

        private FacebookUtils FacebookUtils;

        /// <summary>
        /// Reads through to UserAccount on each access, so after a toggle replaces OptionsSettings
        /// this returns the new object, not the one seen at Init.
        /// </summary>
        private OptionsSettingsData UserSettings
        {
            get
            {
                return UserAccount.OptionsSettings;
            }
        }

        private Dictionary<string, HappyButton> ButtonDictionary { get; set; }

        public override void Init(PopupInfo info)
        {
            base.Init(info);
            // Built on each Init from the injected hub and service; both Facebook coroutines go
            // through it.
            FacebookUtils = new FacebookUtils(MessengerHub, FacebookService);
            // Must run before UpdateButtonsStates, because every label update looks up its button
            // in ButtonDictionary.
            CreateBtnDictionary();
            UpdateButtonsStates();
            UserId.text = LocalizationService.GetLocalizedText("UI_Options_CSID") + ": " + DebugCanvas.GameSparksUserName;
            // Reset on every Init so that Co_ChangeAccounts cannot reuse a Facebook user captured
            // earlier.
            accountLoaded = false;
            User = null;
        }

        public override void Close()
        {
            // The message is published and the data saved before base.Close runs, so both include
            // every change made while the popup was open.
            MessengerHub.Publish(new UpdateOptionsSettingsMsg(this, UserAccount.OptionsSettings));
            UserAccount.SaveOptionsSettingsData();

            base.Close();
        }

        public void ShowInputCalibrationPopup()
        {
            // Refreshes the millisecond label from the slider, then shows the calibration popup,
            // which works on the current settings object.
            UpdateInputDelay(InputCompensationSlider.value);
            InputCalibrationPopupPro.gameObject.SetActive(true);
            InputCalibrationPopupPro.Initialize(UserSettings);
        }

        public void HideInputCalibrationPopup()
        {
            Debug.Log("Hiding input calibration popup...");
            InputCalibrationPopupPro.gameObject.SetActive(false);
        }

        public void openURL(string url)
        {
            Application.OpenURL(url);
        }

        public void setContent(int index)
        {
            // activeContent is stored even when it is out of range. UpdateContentScroll checks the
            // range itself, so an index such as -1 hides the panel and also stops auto-scrolling.
            activeContent = index;

            if(index < 0 || index >= contentTitles.Length)
            {
                content2.SetActive(false);
            }
            else
            {
                content2.SetActive(true);

                int i;
                // Hides every title so that only the chosen one ends up active. For example, index
                // 2 of 4 hides titles 0 to 3 and then shows title 2.
                for(i=0;i<contentTitles.Length;i++)
                {
                    contentTitles[i].SetActive(false);
                }

                contentTitles[index].SetActive(true);
                // A new selection restarts the 3-second pause and moves its scroll panel back to
                // the top (y = 0) before auto-scroll resumes.
                scrollDelay = 3;
                Vector2 _v = contentP[activeContent].anchoredPosition;

                _v.y = 0;
                contentP[activeContent].anchoredPosition = _v;
            }
        }

        /// <summary>
        /// Seconds left before auto-scroll starts. UpdateContentScroll counts it down, and
        /// setContent and resetTimer set it back to 3.
        /// </summary>
        private float scrollDelay = 3;
        /// <summary>
        /// -1 means no panel is selected, which UpdateContentScroll treats as nothing to scroll.
        /// </summary>
        private int activeContent = -1;

        void Awake ()
        {
            CreditsText.text = CreditsTextAsset.text;
        }

        void Update ()
        {
            UpdateContentScroll();
        }

        /// <summary>
        /// Restarts the 3-second pause before the selected panel scrolls again.
        /// </summary>
        public void resetTimer ()
        {
            scrollDelay = 3;
        }

        private void UpdateContentScroll()
        {
            if(activeContent > -1 && activeContent < contentTitles.Length)
            {
                // Waits until scrollDelay runs out, then moves the panel up by 40 units per
                // second. At a deltaTime of 0.02 that is 0.8 units a frame.
                if(scrollDelay > 0)
                {
                    scrollDelay -= Time.deltaTime;
                }
                else
                {
                    Vector2 _v = contentP[activeContent].anchoredPosition;
                    _v.y += Time.deltaTime * 40;

                    // Caps the scroll at sizeDelta.y - 413. For example, with sizeDelta.y = 1000
                    // the panel stops at y = 587.
                    if(_v.y > contentP[activeContent].sizeDelta.y - 413)
                    {
                        _v.y = contentP[activeContent].sizeDelta.y - 413;
                    }

                    contentP[activeContent].anchoredPosition = _v;
                    // Held at 0 so the scrolling branch keeps running every frame until setContent
                    // or resetTimer sets a new pause.
                    scrollDelay = 0;
                }
            }
        }

        /// <summary>
        /// The Facebook label follows the SDK's FB.IsLoggedIn and the notifications label follows
        /// NotificationUtils rather than the stored settings. The Facebook button is disabled while
        /// StoryOverlay is shown.
        /// </summary>
        private void UpdateButtonsStates()
        {
            SetButtontOptionState("Music", UserSettings.Music);
            SetButtontOptionState("SoundEffects", UserSettings.SoundEffects);
            SetButtontOptionState("Everyplay", UserSettings.Everyplay);
            SetButtontFacebookState("Facebook", Facebook.Unity.FB.IsLoggedIn);
            SetButtontOptionState("Notifications", NotificationUtils.NotificationsState());
            SetButtontOptionState("AutoLaneCentre", UserSettings.AutoLaneCentre);

            if (StoryOverlay.isShown())
            {
                BtnFacebook.interactable = false;
            }

            // Rebuilt on every call, including the call at the end of Co_ChangeAccounts, so the
            // line shows DebugCanvas.GameSparksUserName as it stands at that moment.
            UserId.text = LocalizationService.GetLocalizedText("UI_Options_CSID") + ": " + DebugCanvas.GameSparksUserName;
        }

        private void SetButtontFacebookState(string optionName, bool state)
        {
            SetButtonName(optionName, GetTextForFacebookState(state));
        }

        private void SetButtontOptionState(string optionName, bool state)
        {
            SetButtonName(optionName, GetTextForState(state));
        }

        /// <summary>
        /// Returns localization keys, not display text. SetButtonName hands them to the button's
        /// LocalizedText as its TextID.
        /// </summary>
        private static string GetTextForState(bool state)
        {
            return state ? "UI_OptionsOn" : "UI_OptionsOff" ;
        }

        private string GetTextForFacebookState(bool state)
        {
            return state ? "UI_Facebook_Disconnect" : "UI_Facebook_Connect";
        }

        private void SetButtonName(string buttonName, string newText)
        {
            // Throws KeyNotFoundException if buttonName was not added in CreateBtnDictionary. A
            // button without a LocalizedText child keeps its label unchanged.
            var text = ButtonDictionary[buttonName].GetComponentInChildren<Happy.Localization.LocalizedText>();

            if (text != null)
            {
                text.TextID = newText;
            }
        }

        private void CreateBtnDictionary()
        {
            ButtonDictionary = new Dictionary<string, HappyButton>();
            ButtonDictionary.Add("About", BtnAbout);
            ButtonDictionary.Add("Eula", BtnEula);
            ButtonDictionary.Add("Terms", BtnTerms);
            ButtonDictionary.Add("Credits", BtnCredits);
            ButtonDictionary.Add("Music", BtnMusic);
            ButtonDictionary.Add("SoundEffects", BtnSoundEffects);
            ButtonDictionary.Add("Everyplay", BtnEveryplay);
            ButtonDictionary.Add("Facebook", BtnFacebook);
            ButtonDictionary.Add("Notifications", BtnNotifications);
            ButtonDictionary.Add("AutoLaneCentre", BtnAutoLaneCentre);
        }

        public void ToogleOptionStateByName(string optionName)
        {
            // Unknown names fall through the switch and do nothing. "GearShiftCompensation" opens
            // the calibration popup instead of relabelling a button. The "Facebook" label is
            // refreshed only by UpdateButtonsStates at the end of Co_ChangeAccounts.
            switch (optionName)
            {
                case "Music":
                    ToggleMusic();
                    break;
                case "SoundEffects":
                    ToggleSoundEffects();
                    break;
                case "Everyplay":
                    ToggleEveryplay();
                    break;
                case "Facebook":
                    TaskManager.StartRoutine(Co_ToggleFacebookLogin());
                    break;
                case "Notifications":
                    ToggleNotifications();
                    break;
                case "AutoLaneCentre":
                    ToggleAutoLaneCentre();
                    break;
                case "GearShiftCompensation":
                    ToggleGearShiftCompensation();
                    break;
            }
        }

        private void UpdateInputDelay(float value)
        {
            // Example: 12.34567 is rounded to 12.346 and shown as "12.346 ms".
            InputCompensationText.text = System.Math.Round(value, 3).ToString("F3") + " ms";
        }

        public void InputDelayChanged(float value)
        {
            UpdateInputDelay(value);
            // Writes directly into the current settings object, unlike the toggles, which replace
            // it with a modified copy.
            UserSettings.GearShiftInputCompensation = value;
        }

        private void ToggleGearShiftCompensation()
        {
            ShowInputCalibrationPopup();
        }

        private void ToggleMusic()
        {
            // Flips a copy and assigns it back through the OptionsSettings property instead of
            // changing the current object. The other toggles use the same copy, flip, assign and
            // relabel steps.
            var tmpUserSettings = UserAccount.OptionsSettings.GetCopy();

            tmpUserSettings.Music = !tmpUserSettings.Music;

            UserAccount.OptionsSettings = tmpUserSettings;

            SetButtontOptionState("Music", UserSettings.Music);
        }

        private void ToggleSoundEffects()
        {
            var tmpUserSettings = UserAccount.OptionsSettings.GetCopy();

            tmpUserSettings.SoundEffects = !tmpUserSettings.SoundEffects;

            UserAccount.OptionsSettings = tmpUserSettings;

            SetButtontOptionState("SoundEffects", UserSettings.SoundEffects);
        }

        private void ToggleEveryplay()
        {
            var tmpUserSettings = UserAccount.OptionsSettings.GetCopy();
            tmpUserSettings.Everyplay = !tmpUserSettings.Everyplay;
            UserAccount.OptionsSettings = tmpUserSettings;
            SetButtontOptionState("Everyplay", UserSettings.Everyplay);
        }

        private void ToggleAutoLaneCentre()
        {
            var tmpUserSettings = UserAccount.OptionsSettings.GetCopy();
            tmpUserSettings.AutoLaneCentre = !tmpUserSettings.AutoLaneCentre;
            UserAccount.OptionsSettings = tmpUserSettings;
            SetButtontOptionState("AutoLaneCentre", UserSettings.AutoLaneCentre);
        }

        private void ToggleNotifications()
        {
            // The direction of the switch is decided by this state, read before the change. The
            // label afterwards is read from NotificationUtils again.
            var currentState = NotificationUtils.NotificationsState();
            var tmpUserSettings = UserAccount.OptionsSettings.GetCopy();
            tmpUserSettings.Notifications = !tmpUserSettings.Notifications;
            if (currentState)
                NotificationUtils.DisableNotifications();
            else
                NotificationUtils.EnableNotifications();

            UserAccount.OptionsSettings = tmpUserSettings;

            SetButtontOptionState("Notifications", NotificationUtils.NotificationsState());
        }
        
        private IEnumerator Co_ToggleFacebookLogin()
        {
            // When the SDK reports a login, GameSparks is disconnected only if FacebookService
            // also reports one, and the account reload runs in both cases. Otherwise the login
            // coroutine runs.
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                if (FacebookService.IsLoggedIn)
                {
                    var facebookLogoutTask = FacebookUtils.LogoutWithFacebookAndDisconnectGamesparks();
                    yield return facebookLogoutTask.WaitInCoroutine();
                }
                TaskManager.StartRoutine(Co_ChangeAccounts());
            }
            else
            {
                TaskManager.StartRoutine(Co_LogInFacebook());
            }
        }

        /// <summary>
        /// Restores interaction whenever the application regains focus, so a CanvasGroup disabled
        /// by the login coroutines is not left locked.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
                CanvasGroup.interactable = true;
        }

        private IEnumerator Co_LogInFacebook()
        {
            // Set by either login callback. The loop below checks it once per frame until one of
            // them has run.
            bool LogInDone = false;

            // If the SDK already reports a login, no login call is made and the code goes straight
            // to the GameSparks connection.
            if (!Facebook.Unity.FB.IsLoggedIn)
            {
                FacebookService.Login(
                user =>
                {
                    LogInDone = true;
                    User = user;

                },
                error =>
                {
                    LogInDone = true;
                    // On error only interaction is restored. The FB.IsLoggedIn check below decides
                    // whether to connect.
                    CanvasGroup.interactable = true;
                });
            }
            else
            {
                LogInDone = true;
            }

            while (!LogInDone)
            {
                yield return null;
            }

            if (Facebook.Unity.FB.IsLoggedIn)
            {
                // Interaction stays disabled through the GameSparks connection and the account
                // reload, and Co_ChangeAccounts re-enables it at its end.
                CanvasGroup.interactable = false;
                var facebookLoginTask = FacebookUtils.ConnectGamesparksWithFacebook();
                yield return facebookLoginTask.WaitInCoroutine();
                TaskManager.StartRoutine(Co_ChangeAccounts());
            }
        }

        private IEnumerator Co_ChangeAccounts()
        {
            CanvasGroup.interactable = false;
            accountLoaded = false;
            // Retries until a success, or until the failure callback has run 11 times: the counter
            // has to pass 10 to end the loop, which happens when the eleventh failure makes it 11.
            int _tryCounter=0;
            while (!accountLoaded && _tryCounter <= 10)
            {
                // Each attempt is awaited before the loop condition is tested again, so two
                // requests are never in flight at once.
                yield return TaskManager.StartRoutine(
                    GSUtils.Co_PublishMessageAndAwaitResponse<RequestAccountDetailsMsg, RequestAccountDetailsMsg.Success, RequestAccountDetailsMsg.Failure>(
                        new RequestAccountDetailsMsg(this),
                        (success) =>
                        {
                            accountLoaded = true;
                            MessengerHub.Subscribe<ChangePlayerNameMsg.Success>(FaceBookLoginSuccess);
                            MessengerHub.Subscribe<ChangePlayerNameMsg.Failure>(FaceBookLoginFail);
                            // The player is renamed to the Facebook first name only when
                            // Co_LogInFacebook captured a user and Social.localUser is not
                            // authenticated.
                            if (!Social.localUser.authenticated && User != null)
                                MessengerHub.Publish(new ChangePlayerNameMsg(this, User.FirstName, false));
                            UserAccount.TriggerChangeMessage();
                            MessengerHub.Publish(new HideoutStateEnteredMessage(this, "State://Menu/Hideout/Overview"));
                        },
                        (failure) =>
                        {
                            _tryCounter++;
                        })
                );
            }

            // Reached both after a success and after the retries run out, so the popup is unlocked
            // and the labels are refreshed in either case.
            CanvasGroup.interactable = true;
            UpdateButtonsStates();
        }

        void FaceBookLoginSuccess(ChangePlayerNameMsg.Success msg)
        {
            // !this uses Unity's overloaded object check, so a destroyed popup or CanvasGroup is
            // logged and skipped rather than touched.
            if (!this || !CanvasGroup || msg == null)
            {
                Debug.LogError("Popup Options null: " + this + " " + CanvasGroup + " " + msg);
                return;
            }
            CanvasGroup.interactable = true;
            UserAccount.PlayerName = msg.PlayerName;
            UserAccount.IsFacebookNameSet = msg.FacebookName;
        }

        void FaceBookLoginFail(ChangePlayerNameMsg.Failure msg)
        {
            CanvasGroup.interactable = true;
        }

        public void SetToDefaults()
        {
            // Do not reset gear shift input compensation
            float gearShiftInputCompensation = UserAccount.OptionsSettings.GearShiftInputCompensation;
            // A new OptionsSettingsData replaces the current one, so the saved compensation value
            // is written back onto the new object right after.
            UserAccount.OptionsSettings = new OptionsSettingsData(true, true, true, false, true, true);
            UserAccount.OptionsSettings.GearShiftInputCompensation = gearShiftInputCompensation;

            SetButtontOptionState("Music", UserSettings.Music);
            SetButtontOptionState("SoundEffects", UserSettings.SoundEffects);
            SetButtontOptionState("Everyplay", UserSettings.Everyplay);
            // Notifications are relabelled from NotificationUtils, which this method does not
            // change. The Facebook label is left as it is.
            SetButtontOptionState("Notifications", NotificationUtils.NotificationsState());
            SetButtontOptionState("AutoLaneCentre", UserSettings.AutoLaneCentre);
        }
    }
}
