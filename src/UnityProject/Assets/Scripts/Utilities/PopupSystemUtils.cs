/*
 * Shows the game's error, quit, store and loading messages. Popup messages go through IPopupSystem
 * with predefined popup infos. Version, maintenance, connection, session-expired and crash
 * messages reuse one scene overlay tagged "FrontendVersionError": its first two LocalizedText
 * children hold title and body, and its Animator plays In or Out. Flags arbitrate that shared
 * overlay. After a session-expired message, nothing may replace or hide it; a shown connection
 * error blocks the crash message and repeats of itself.
 */
using UnityEngine;
using System;
using Happy.UI;
using Happy.Localization;
using Happy.Utils;
using GameSparks.Core;
using Crashers.GameStates.Menu;
using Crashers.GameStates;
using GameSparks.Api.Responses;
using RaceGlobals;

namespace Crashers
{
    public class PopupSystemUtils
    {
        private IPopupSystem PopupSystem;
        /// <summary>
        /// Set while the connection error occupies the overlay; only HideGSConnectionError resets
        /// it.
        /// </summary>
        private bool ConnectionErrorShown = false;
        private bool supressConnectionError = false;
        /// <summary>
        /// Set by ShowSessionExpiredError and never cleared here. From then on every overlay
        /// method, including that one, does nothing.
        /// </summary>
        private bool SessionExpiredErrorShown = false;
        /// <summary>
        /// Field-injected by Zenject, so it is set only after the constructor has run. Only the
        /// maintenance text uses it.
        /// </summary>
        [Zenject.Inject] private ILocalizationService LocalizationService;
        /// <summary>
        /// Run and cleared by the second callback of ShowLoadingPopup.
        /// </summary>
        Action OnLoadingPopupClosed;

        /// <summary>
        /// Button inside the first tagged overlay. It stays null if no tagged object exists when
        /// the constructor runs.
        /// </summary>
        HappyButton VersionErrorButton;

        public PopupSystemUtils(IPopupSystem popupSystem)
        {
            this.PopupSystem = popupSystem;
            // Only the first object with the tag is inspected, hence the break.
            foreach (var button in GameObject.FindGameObjectsWithTag("FrontendVersionError"))
            {
                VersionErrorButton = button.GetComponentInChildren<HappyButton>();
                break;
            }
        }

        /// <summary>
        /// Set when a loading popup is created and reset to null once invoked, so callers must
        /// check it for null.
        /// </summary>
        public Action CloseLoadingPopup { get; private set; }

        /// <summary>
        /// The response is cast to GSTypedResponse, and its Errors must contain a "locaId" entry,
        /// which becomes the message id. The first button closes the popup.
        /// forcedScreenOrderLoaderId passes through as TargetLoaderId.
        /// </summary>
        public void ShowDefaultGSErrorResponsePopup<TGameState>(LogEventResponse response, TGameState gameState, string forcedScreenOrderLoaderId = null) where TGameState : IConvertible
        {
            PopupInfo errorPopup = PopupSystem.GetPredefinedPopupInfo(PopupIds.GenericError);

            errorPopup.TitleId = LetterIds.ERROR;
            errorPopup.MessageId = ((GSTypedResponse) response).Errors.BaseData["locaId"].ToString();
            errorPopup.TargetLoaderId = forcedScreenOrderLoaderId;
            PopupSystem.ShowPopup<TGameState>(errorPopup, gameState, (popup) =>
            {
                UIPopupButtonText myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[0].onClick.AddListener(() => myPopup.Close());
            });
        }

        /// <summary>
        /// Same popup, but the given string is used directly as the message id.
        /// </summary>
        public void ShowDefaultGSErrorResponsePopup<TGameState>(string response, TGameState gameState, string forcedScreenOrderLoaderId = null) where TGameState : IConvertible
        {
            PopupInfo errorPopup = PopupSystem.GetPredefinedPopupInfo(PopupIds.GenericError);

            errorPopup.TitleId = LetterIds.ERROR;
            errorPopup.MessageId = response;
            errorPopup.TargetLoaderId = forcedScreenOrderLoaderId;
            PopupSystem.ShowPopup<TGameState>(errorPopup, gameState, (popup) =>
            {
                UIPopupButtonText myPopup = popup as UIPopupButtonText;
                myPopup.Buttons[0].onClick.AddListener(() => myPopup.Close());
            });
        }

        /// <summary>
        /// Only maintenance == true with at least two texts takes the maintenance branch. Null,
        /// false, or true with fewer texts all show the version-mismatch text. The continue action
        /// replaces the button's click event only when it is non-null; otherwise earlier listeners
        /// stay.
        /// </summary>
        public void ShowGSVersionChangedError(bool? maintenance, Action continueFunction, GSData message = null)
        {
            if (!SessionExpiredErrorShown)
            {
                foreach (var button in GameObject.FindGameObjectsWithTag("FrontendVersionError"))
                {
                    // Activated even when it has no Animator, in which case nothing else is set
                    // up.
                    button.SetActive(true);

                    Animator anim = button.GetComponent<Animator>();

                    if (anim != null)
                    {
                        LocalizedText[] texts = button.GetComponentsInChildren<LocalizedText>();
                        if (VersionErrorButton)
                        {
                            VersionErrorButton.gameObject.SetActive(true);
                        }
                        var onClick = new UnityEngine.UI.Button.ButtonClickedEvent();
                        if (maintenance.HasValue && maintenance.Value && texts.Length >= 2)
                        {
                            texts[0].SetTextId(LetterIds.UI_MAINTENANCE);
                            texts[1].SetTextId(LetterIds.UI_MAINTENANCE_BODY);
                            // Server-supplied title and body override the localized ids. Each is
                            // read from GSData by the name of the current
                            // LocalizationService.Language value.
                            if (message != null)
                            {
                                GSData title = message.GetGSData("messageTitle");
                                GSData body = message.GetGSData("messageBody");
                                if (title != null)
                                {
                                    texts[0].gameObject.GetComponent<HappyText>().text = title.GetString(LocalizationService.Language.ToString());
                                }
                                if (body != null)
                                {
                                    texts[1].gameObject.GetComponent<HappyText>().text = body.GetString(LocalizationService.Language.ToString());
                                }
                            }
                            onClick.AddListener(() => continueFunction());
                            if (VersionErrorButton != null)
                            {
                                if (continueFunction != null)
                                {
                                    VersionErrorButton.onClick = onClick;
                                }
                                // The third text labels the button, so the overlay needs at least
                                // three LocalizedText children whenever VersionErrorButton exists.
                                texts[2].SetTextId(LetterIds.UI_BTN_CONTINUE);
                            }
                        }
                        else
                        {
                            texts[0].SetTextId(LetterIds.UI_VERSION_MISMATCH);
                            texts[1].SetTextId(LetterIds.UI_VERSION_MISMATCH_BODY);

                            onClick.AddListener(() => continueFunction());
                            if (VersionErrorButton != null)
                            {
                                if (continueFunction != null)
                                {
                                    VersionErrorButton.onClick = onClick;
                                }
                                texts[2].SetTextId(LetterIds.UI_OK);
                            }

                        }

                        // Restarts In from its beginning on layer 0, even if it is already
                        // showing.
                        anim.Play("In", 0, 0f);
                    }
                }
            }
        }

        /// <summary>
        /// Plays Out on every tagged overlay. It also hides the connection error, because both use
        /// the same overlay. Does nothing after a session-expired message.
        /// </summary>
        public void HideGSVersionChangedError()
        {
            if (!SessionExpiredErrorShown)
            {
                foreach (var button in GameObject.FindGameObjectsWithTag("FrontendVersionError"))
                {
                    Animator anim = button.GetComponent<Animator>();

                    if (anim != null)
                    {
                        anim.Play("Out", 0, 0f);
                    }
                }
            }
        }


        /// <summary>
        /// Shown at most once until HideGSConnectionError, and not while suppressed or after a
        /// session expiry. The flag is set before the loop, so it is set even if no tagged overlay
        /// exists. The button is hidden since this message offers no action. anim lets
        /// SupressConnectionError use "SlowIn".
        /// </summary>
        public void ShowGSConnectionError(string anim = "In")
        {
            if (!SessionExpiredErrorShown && !ConnectionErrorShown && !SupressConnectionError)
            {
                ConnectionErrorShown = true;
                foreach (var button in GameObject.FindGameObjectsWithTag("FrontendVersionError"))
                {
                    Animator buttonAnimator = button.GetComponent<Animator>();

                    if (buttonAnimator != null)
                    {
                        if (VersionErrorButton)
                        {
                            VersionErrorButton.gameObject.SetActive(false);
                        }

                        LocalizedText[] texts = button.GetComponentsInChildren<LocalizedText>();
                        texts[0].SetTextId(LetterIds.Connection_Error_Title);
                        texts[1].SetTextId(LetterIds.Connection_Error_Message);
                        buttonAnimator.Play(anim, 0, 0f);
                    }
                }
            }
        }

        /// <summary>
        /// After this call every other overlay method, and repeated calls to this one, return
        /// without effect. The button is hidden, so nothing in this class dismisses the message.
        /// </summary>
        public void ShowSessionExpiredError(string anim = "In")
        {
            if (!SessionExpiredErrorShown)
            {
                SessionExpiredErrorShown = true;
                foreach (var button in GameObject.FindGameObjectsWithTag("FrontendVersionError"))
                {
                    Animator buttonAnimator = button.GetComponent<Animator>();

                    if (buttonAnimator != null)
                    {
                        if (VersionErrorButton)
                        {
                            VersionErrorButton.gameObject.SetActive(false);
                        }
                        LocalizedText[] texts = button.GetComponentsInChildren<LocalizedText>();
                        texts[0].SetTextId(LetterIds.Session_Expired_Title);
                        texts[1].SetTextId(LetterIds.Session_Expired_Message);
                        buttonAnimator.Play(anim, 0, 0f);
                    }
                }
            }
        }

        /// <summary>
        /// Blocked by a session expiry or a shown connection error. Unlike ShowGSConnectionError it
        /// sets no flag, so it can be shown repeatedly. Its OK button plays Out.
        /// </summary>
        public void ShowCrashErrorMessage()
        {
            if (!SessionExpiredErrorShown && !ConnectionErrorShown)
            {
                foreach (var button in GameObject.FindGameObjectsWithTag("FrontendVersionError"))
                {
                    Animator animator = button.GetComponent<Animator>();

                    if (animator != null)
                    {
                        if (VersionErrorButton)
                        {
                            VersionErrorButton.gameObject.SetActive(true);
                        }
                        LocalizedText[] texts = button.GetComponentsInChildren<LocalizedText>();
                        texts[0].SetTextId(LetterIds.SERVER_ERROR_HEADER);
                        texts[1].SetTextId(LetterIds.SERVER_ERROR_MESSAGE);
                        texts[2].SetTextId(LetterIds.UI_OK);
                        animator.Play("In", 0, 0f);
                        // Each loop pass replaces the button's click event. With several tagged
                        // overlays, the click plays Out only on the last one processed.
                        UnityEngine.UI.Button.ButtonClickedEvent onClick = new UnityEngine.UI.Button.ButtonClickedEvent();
                        onClick.AddListener(() => { animator.Play("Out", 0, 0f); });
                        VersionErrorButton.onClick = onClick;
                    }
                }
            }
        }

        /// <summary>
        /// Confirmation popup opened in the hideout Overview state. The first button quits the
        /// application and the second closes the popup.
        /// </summary>
        public void ShowQuitPopup()
        {
            PopupInfo popup = PopupSystem.GetPredefinedPopupInfo("GenericConfirm");
            popup.TitleId = LetterIds.UI_MAIN_OUTDATED_QUIT;
            popup.MessageId = LetterIds.UI_POPUP_QUIT;
            popup.PopupButtonTextIds = new System.Collections.Generic.List<string>() { LetterIds.UI_OK, LetterIds.UI_NAH };

            PopupSystem.ShowPopup<HideoutStateId>(popup, HideoutStateId.Overview, (newpopup) =>
            {

                UIPopupButtonText myPopup = (newpopup as UIPopupButtonText);

                myPopup.Buttons[0].onClick.AddListener(() => 
                {
                    Debug.Log("Quitting");
                    Application.Quit();
                });

                myPopup.Buttons[1].onClick.AddListener(() => {
                    myPopup.Close();
                });
            });
        }

        /// <summary>
        /// The reason goes into ExplicitMessageId rather than MessageId. The popup is shown by id,
        /// with one OK button that closes it.
        /// </summary>
        public void ShowStoreError(string error_reason)
        {
            PopupInfo popup = PopupSystem.GetPredefinedPopupInfo(PopupIds.BuyShopItemUnsuccessful);
            popup.TitleId = LetterIds.ERROR;
            popup.ExplicitMessageId = error_reason;
            popup.PopupButtonTextIds = new System.Collections.Generic.List<string>() { LetterIds.UI_OK };
            PopupSystem.ShowPopup(popup.Id, (newpopup) =>
            {

                UIPopupButtonText myPopup = (newpopup as UIPopupButtonText);

                myPopup.Buttons[0].onClick.AddListener(() => {
                    myPopup.Close();
                });
            });
        }

        /// <summary>
        /// Turning suppression on first hides a visible connection error. Turning it off shows the
        /// error again with "SlowIn" if GS is still unavailable.
        /// </summary>
        public bool SupressConnectionError
        {
            get { return supressConnectionError; }
            set
            {
                if (value)
                {

                    if (ConnectionErrorShown)
                    {
                        HideGSConnectionError();
                    }

                    supressConnectionError = true;
                }
                else
                {
                    // Cleared before the availability check, because ShowGSConnectionError does
                    // nothing while suppressed.
                    supressConnectionError = false;

                    if (!GS.Available)
                    {
                        ShowGSConnectionError("SlowIn");
                    }
                }
            }
        }

        /// <summary>
        /// Resets ConnectionErrorShown even when HideGSVersionChangedError skips the Out animation
        /// after a session expiry.
        /// </summary>
        public void HideGSConnectionError()
        {
            if (ConnectionErrorShown)
            {
                HideGSVersionChangedError();
                ConnectionErrorShown = false;
            }
        }

        /// <summary>
        /// The first callback receives the created popup and publishes CloseLoadingPopup. The
        /// second runs the registered closed action once, then clears it.
        /// </summary>
        public void ShowLoadingPopup(string msgLocaId)
        {
            PopupInfo loadingMsg = PopupSystem.GetPredefinedPopupInfo("GSLoading");
            loadingMsg.TitleId = msgLocaId;

            PopupSystem.ShowPopup<GameStateId>(loadingMsg, GameStateId.Menu, (popup) =>
            {
                // Clears itself after closing, so the property reads null once used. A newer
                // loading popup overwrites any earlier action.
                CloseLoadingPopup = () =>
                {
                    popup.Close();
                    CloseLoadingPopup = null;
                };
            }, () =>
            {
                if (OnLoadingPopupClosed != null)
                    OnLoadingPopupClosed();

                OnLoadingPopupClosed = null;
            });
        }

        /// <summary>
        /// Replaces any earlier action; only one is kept.
        /// </summary>
        public void SetLoadingPopupClosedAction(Action action)
        {
            OnLoadingPopupClosed = action;
        }

        /// <summary>
        /// Is used to prevent stripping of the subordinate generic classes from particular clases
        /// </summary>
        public static void _ForceAoT()
        {
            // popup is null, so running this body would throw at the first call. Each line names
            // one overload with one of the six state enum types.
            PopupSystemUtils popup = null;
            LogEventResponse response = null;
            popup.ShowDefaultGSErrorResponsePopup(response, GameStateId.Initializing);
            popup.ShowDefaultGSErrorResponsePopup(response, MenuStateId.None);
            popup.ShowDefaultGSErrorResponsePopup(response, HideoutStateId.None);
            popup.ShowDefaultGSErrorResponsePopup(response, ZonemapStateId.None);
            popup.ShowDefaultGSErrorResponsePopup(response, ArenaStateId.None);
            popup.ShowDefaultGSErrorResponsePopup(response, RaceStateId.None);

            popup.ShowDefaultGSErrorResponsePopup(string.Empty, GameStateId.Initializing);
            popup.ShowDefaultGSErrorResponsePopup(string.Empty, MenuStateId.None);
            popup.ShowDefaultGSErrorResponsePopup(string.Empty, HideoutStateId.None);
            popup.ShowDefaultGSErrorResponsePopup(string.Empty, ZonemapStateId.None);
            popup.ShowDefaultGSErrorResponsePopup(string.Empty, ArenaStateId.None);
            popup.ShowDefaultGSErrorResponsePopup(string.Empty, RaceStateId.None);
        }
    }
}
