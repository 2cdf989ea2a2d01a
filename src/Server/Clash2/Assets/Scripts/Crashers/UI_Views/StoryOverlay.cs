using UnityEngine;
using System.Collections.Generic;
using Zenject;
using Happy.Localization;
using Happy.UI;
using Foundation;
using Fraction;
using Happy.Messages;

namespace Crashers
{
    public class StoryOverlay : UIScreenBase
    {
        #region SceneReferences

        public HappySpriteSelector LeftCharacterIcon;
        public HappySpriteSelector RightCharacterIcon;

        public LocalizedText LeftCharacterTitle;
        public LocalizedText LeftCharacterText;

        public LocalizedText RightCharacterTitle;
        public LocalizedText RightCharacterText;

        public LocalizedText CallToActionText;
        public RectTransform CallToActionTransform;

        public LocalizedText FloatingCTAText;
        public RectTransform FloatingCTATextTransform;

        public LocalizedText FloatingContinueCTAText;
        public RectTransform FloatingContinueCTATextTransform;

        #endregion

        public static bool IsScheduledToBeLoadedForRaceTutorial;
        public static bool IsLoadedForRaceTutorial;

        /// <summary>
        /// Set only by the first ShowCharacterLeft/Right or ShowFloatingContinueCTA call and never
        /// cleared here, so later instances don't replace it.
        /// </summary>
        private static StoryOverlay current;

        /// <summary>
        /// Only the character panels and the floating Continue box set this; the plain
        /// call-to-action methods leave it as is.
        /// </summary>
        private bool shown;

        [Inject]
        private ITimeProvider TimeProvider;

        [Inject]
        private IGameStateMachine<GameStates.GameStateId> GSM;

        [Inject]
        private IAudioController AudioController;

        [Inject]
        private IHappyMessengerHub MessengerHub;

        [Inject]
        private IUISystem UISystem;

        [Inject]
        private ILocalizationService LocalizationService;

        /// <summary>
        /// Triggered when the Continue button of the UI is pressed.
        /// </summary>
        [FractionEvent(Category = "Crashers/UI_API/StoryOverlay")]
        public event System.Action OnContinuClicked = () => {};

        /// <summary>
        /// Initialised with empty delegates so the events can be raised without subscribers.
        /// </summary>
        [FractionEvent(Category = "Crashers/UI_API/Storyoverlay")]
        public event System.Action OnStoryOverlayExit = () => {};

        private IFinishableAction StorySequenceFinsihed;

        private IFinishableAction WaitForContinueClicked;

        [SerializeField]
        private Animator Animator;

        [SerializeField]
        private ExternalAnimatorDictionary externalAnimatorDictionary;

        private bool IsNotClicked;

        private PanelType LastUsedPanelType;

        /// <summary>
        /// Sometimes the position of the CallToActionTransform is Changed within the code, to not
        /// break things we save the old value.
        /// </summary>
        Vector2 CTA_oldPosition = new Vector2();

        public static bool isShown()
        {
            if (current == null)
            {
                return false;
            }
            return current.shown;
        }

        /// <summary>
        /// Show the panel for the character on the left. 
        /// </summary>
        /// <param name="iconId">The id of the character icon</param>
        /// <param name="titleId">The localization id of the title</param>
        /// <param name="textId">The localization id of the text</param>
        [FractionFunction(Category = "Crashers/UI_API/StoryOverlay")]
        public void ShowCharacterLeft(string iconId, string titleId, string textId)
        {
            if (current == null) { current = this; }
            shown = true;

            // These checks only log and do not return; the next use of a missing reference still
            // throws.
            if (LeftCharacterIcon == null) { Debug.LogError("CRAS-9535 LeftCharacterIcon NULL"); }
            if (LeftCharacterTitle == null) { Debug.LogError("CRAS-9535 LeftCharacterTitle NULL"); }
            if (LeftCharacterText == null) { Debug.LogError("CRAS-9535 LeftCharacterText NULL"); }
            if (Animator == null) { Debug.LogError("CRAS-9535 Animator SO NULL"); }
            if (MessengerHub == null) { Debug.LogError("CRAS-9535 MessengerHub SO NULL"); }

            LeftCharacterIcon.SetInstant(iconId);
            LeftCharacterTitle.TextID = titleId;
            LeftCharacterText.TextID = textId;

            ShowStoryOverlay();

            // Consecutive lines from the same side stay silent; the swoosh marks only a change of
            // speaker side.
            PlaySoundIfCharaterChanged(PanelType.Left);

            Animator.SetTrigger("ShowLeft");
            MessengerHub.Publish(new DialogueShownMessage(this, textId));
            if (UI_Topbar.current != null)
                UI_Topbar.current.LockLockableButtons(false);
        }

        /// <summary>
        /// Show the panel for the character on the right. 
        /// </summary>
        /// <param name="iconId">The id of the character icon</param>
        /// <param name="titleId">The localization id of the title</param>
        /// <param name="textId">The localization id of the text</param>
        [FractionFunction(Category = "Crashers/UI_API/StoryOverlay")]
        public void ShowCharacterRight(string iconId, string titleId, string textId)
        {
            if (current == null) { current = this; }
            shown = true;

            if (RightCharacterIcon == null) { Debug.LogError("CRAS-9535 LeftCharacterIcon NULL"); }
            if (RightCharacterTitle == null) { Debug.LogError("CRAS-9535 LeftCharacterTitle NULL"); }
            if (RightCharacterText == null) { Debug.LogError("CRAS-9535 LeftCharacterText NULL"); }
            if (Animator == null) { Debug.LogError("CRAS-9535 Animator SO NULL"); }
            if (MessengerHub == null) { Debug.LogError("CRAS-9535 MessengerHub SO NULL"); }

            RightCharacterIcon.SetInstant(iconId);
            RightCharacterTitle.TextID = titleId;
            RightCharacterText.TextID = textId;

            ShowStoryOverlay();

            PlaySoundIfCharaterChanged(PanelType.Right);

            Animator.SetTrigger("ShowRight");
            MessengerHub.Publish(new DialogueShownMessage(this, textId));
            if (UI_Topbar.current != null)
                UI_Topbar.current.LockLockableButtons(false);
        }

        private void PlaySoundIfCharaterChanged(PanelType side)
        {
            if (LastUsedPanelType != side)
            {
                AudioController.Play(AudioItems.UI_Tutorial_Swoosh);
                LastUsedPanelType = side;
            }
        }

        /// <summary>
        /// Show a localized text with a call to action. The call to action fades out after 3 seconds. 
        /// </summary>
        /// <param name="textId">The id of the localization text</param>
        [FractionFunction(Category = "Crashers/UI_API/StoryOverlay")]
        public void ShowCallToAction(string textId)
        {
            // Undoes a move made by ShowCallToActionWithMovablePosition before the text is shown.
            if (CTA_oldPosition != Vector2.zero)
            {
                CallToActionTransform.anchoredPosition = CTA_oldPosition;
            }
            CallToActionText.TextID = textId;

            ShowStoryOverlay();

            Animator.SetTrigger("ShowCallToAction");

            MessengerHub.Publish(new DialogueShownMessage(this, textId));
            // This must come after ShowStoryOverlay, which passes false first; the last call
            // decides the topbar state.
            if (UI_Topbar.current != null)
                UI_Topbar.current.LockLockableButtons(true);
        }


        /// <summary>
        /// Show a localized text with a call to action with a movable postion. The call to action fades out after 3 seconds.
        /// </summary>
        /// <param name="textId">The id of the localization text</param>
        [FractionFunction(Category = "Crashers/UI_API/StoryOverlay")]
        public void ShowCallToActionWithMovablePosition(string textId, float verticalPos)
        {
            // Saves the position only once, before any move, so repeated calls keep the original
            // value.
            if (CTA_oldPosition == Vector2.zero)
            {
                CTA_oldPosition = CallToActionTransform.anchoredPosition;
            }
            CallToActionText.TextID = textId;


            ShowStoryOverlay();

            Animator.SetTrigger("ShowCallToAction");

            MessengerHub.Publish(new DialogueShownMessage(this, textId));
            if (UI_Topbar.current != null)
                UI_Topbar.current.LockLockableButtons(true);

            // Zero means "keep the current y", so a y of exactly 0 cannot be requested.
            if (verticalPos != 0f)
            {
                Vector2 position = CallToActionTransform.anchoredPosition;
                position.y = verticalPos;
                CallToActionTransform.anchoredPosition = position;
            }
        }


        /// <summary>
        /// Show a localized text form JSON in a floating text box at given position and size.
        /// </summary>
        /// <param name="textId">The id of the localization text</param>
        /// <param name="pos">new floating text box position, set 0,0 to ignore.</param>
        /// <param name="size">new floating text box size, set 0,0 to ignore.</param>
        [FractionFunction(Category = "Crashers/UI_API/StoryOverlay")]
        public void ShowFloatingCTA(string textId, Vector2 pos, Vector2 size)
        {
            FloatingCTAText.TextID = textId;

            ShowStoryOverlay();

            Animator.SetTrigger("ShowFloatingCallToAction");

            MessengerHub.Publish(new DialogueShownMessage(this, textId));
            if (UI_Topbar.current != null)
                UI_Topbar.current.LockLockableButtons(true);

            // Zero leaves the previous position or size in place, including values set by an
            // earlier call.
            if (pos != Vector2.zero)
            {
                FloatingCTATextTransform.anchoredPosition = pos;
            }
            if (size != Vector2.zero)
            {
                FloatingCTATextTransform.sizeDelta = size;
            }
        }

        /// <summary>
        /// Show a localized text form JSON in a floating text box with 'Continue' button at given position and size.
        /// </summary>
        /// <param name="textId">The id of the localization text</param>
        /// <param name="pos">new floating text box position, set 0,0 to ignore.</param>
        /// <param name="size">new floating text box size, set 0,0 to ignore.</param>
        [FractionFunction(Category = "Crashers/UI_API/StoryOverlay")]
        public void ShowFloatingContinueCTA(string textId, Vector2 pos, Vector2 size)
        {
            if (current == null) { current = this; }
            shown = true;
            FloatingContinueCTAText.TextID = textId;

            ShowStoryOverlay();

            Animator.SetTrigger("ShowFloatingContinueCallToAction");

            MessengerHub.Publish(new DialogueShownMessage(this, textId));
            if (UI_Topbar.current != null)
                UI_Topbar.current.LockLockableButtons(true);

            if (pos != Vector2.zero)
            {
                FloatingContinueCTATextTransform.anchoredPosition = pos;
            }
            if(size != Vector2.zero)
            {
                FloatingContinueCTATextTransform.sizeDelta = size;
            }
        }

        public void ShowCallToActionWithoutUnlockingTopbar(string textId)
        {
            CallToActionText.TextID = textId;

            // Skips both topbar calls, leaving the topbar as it was.
            ShowStoryOverlay(true);

            Animator.SetTrigger("ShowCallToAction");

            MessengerHub.Publish(new DialogueShownMessage(this, textId));
        }

        /// <summary>
        /// Hides the story overlay without any transition. 
        /// </summary>
        [FractionFunction(Category = "Crashers/UI_API/StoryOverlay")]
        public void HideStoryOverlay()
        {
            if (UI_Topbar.current != null)
                UI_Topbar.current.LockLockableButtons(true);

            shown = false;

            if (Animator == null)
            {
                Debug.LogError("CRAS-9535 Animator NULL");
            }
            else
            {
                Animator.SetBool("In", false);
            }
        }

        [FractionFunction(Category = "Crashers/UI_API/StoryOverlay")]
        public void FadeOutMusic()
        {
            if (AudioController == null)
            {
                Debug.LogError("CRAS-9535 AudioController NULL");
            }

            AudioController.FadeOutMusic(1.0f);
        }

        [FractionFunction(Category = "Crashers/UI_API/StoryOverlay")]
        public void RestartMusic()
        {
            if (AudioController == null)
            {
                Debug.LogError("CRAS-9535 AudioController NULL");
            }
            
            AudioController.RestartMusic();
        }

        [FractionFunction(Category = "Crashers/UI_API/StoryOverlay")]
        public void HideStoryOverlayWithoutUnlockingTopbar()
        {
            shown = false;
            Animator.SetBool("In", false);
        }

        /// <summary>
        /// Call in animation UIOverlayCharacterIn to adjust the animation speed to be unaffected if the time scale is scaled. 
        /// </summary>
        [FractionFunction(Category = "Crashers/UI_API/StoryOverlay")]
        public void CorrectAnimationSpeed()
        {
            float timeScale = UnityEngine.Time.timeScale;

            // prevent division by zero
            if (timeScale == 0)
            {
                timeScale = 1;
            }

            if (Animator == null) { Debug.LogError("CRAS-9535 Animator NULL"); }
            // Cancels the time scale, e.g. a timeScale of 0.5 gives a speed of 2, so the animation
            // keeps real-time pace.
            Animator.speed = 1 / timeScale;

            // Reads the dictionary from the Animator's GameObject rather than the serialized
            // field.
            var externalAnimators = Animator.GetComponent<ExternalAnimatorDictionary>();
            foreach (var animator in externalAnimators.Animators)
            {
                animator.speed = 1 / timeScale;
            }
        }

        /// <summary>
        /// Check if a specific localized string exists
        /// </summary>
        /// <param name="localizationId">ID of the localized string</param>
        /// <returns></returns>
        [FractionFunction(Category = "Crashers/UI_API/StoryOverlay")]
        public bool ValidLocalizationString(string localizationId)
        {
            var localizedText = LocalizationService.GetLocalizedText(localizationId);

            // A missing ID comes back wrapped in question marks, e.g. "intro_1" yields
            // "?intro_1?".
            if (localizedText != ("?" + localizationId +"?"))
            {
                return true;
            }

            return false;
        }

        #region Helpers

        private void ShowStoryOverlay(bool IgnoreTopbarLock=false)
        {
            if (UI_Topbar.current != null && !IgnoreTopbarLock)
                UI_Topbar.current.LockLockableButtons(false);

            Animator.SetBool("In", true);
        }

        private bool isUnclickable()
        {
            // Clicks are ignored only while the main animator is in LeftCharacter and the
            // LeftCharacter animator is not yet in Clickable. The right panel is never blocked.
            return Animator.StringToHash("LeftCharacter") == Animator.GetCurrentAnimatorStateInfo(0).shortNameHash
                && Animator.StringToHash("Clickable") != externalAnimatorDictionary.GetAnimator("LeftCharacter").GetCurrentAnimatorStateInfo(0).shortNameHash
                ;
        }

        #endregion

        #region Event Callbacks

        public void Continue()
        {
            if (isUnclickable())
            {
                return;
            }

            // Finishing the stored action lets the waiting dialogue task in a story sequence
            // proceed. It runs before the event so listeners see the advanced sequence.
            if (WaitForContinueClicked != null)
                WaitForContinueClicked.OnFinish();

            OnContinuClicked();
            AudioController.Play(AudioItems.UI_Mouse_Click);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Shows a series of dialogues.
        /// 
        /// IMPORTANT: Hits the continue button to proceed, if ContinueClicked is never called the entire sequence 
        /// will stall. 
        /// </summary>
        public Task ShowStorySequence(List<StoryDialogue> dialogues)
        {
            // Started only after the last dialogue finishes, so waiting on the returned task waits
            // for the whole sequence.
            Task storyTask = new Task(() => { });

            // Every continuation is attached before this task starts, so no step can complete
            // before its follower is wired.
            Task lastTask = Task.EmptyTask;
            Task finishSequenceTask = lastTask;

            foreach (StoryDialogue dialogue in dialogues)
            {
                // Each dialogue gets its own action. Continue finishes it through
                // WaitForContinueClicked, which ShowDialogue sets when the dialogue is displayed.
                FinishableAction continueClicked = new FinishableAction();
                Task sequence = new Task(() =>
                {
                    this.ShowDialogue(dialogue, continueClicked);
                
                }, continueClicked, TaskStrategy.MainThread);

                // Chains each dialogue to the previous one, so they appear strictly one after
                // another.
                finishSequenceTask.ContinueWith((t) =>
                {
                    sequence.Start();
                });

                finishSequenceTask = sequence;
            }

            // With an empty list this attaches to lastTask itself, so the returned task starts at
            // once and nothing is shown.
            finishSequenceTask.ContinueWith((t) =>
            {
                storyTask.Start();

                // Skipped when a plain call-to-action is on screen, because only the panel methods
                // set shown.
                if (shown)
                {
                    HideStoryOverlay();
                }
            });

            lastTask.Start();
            return storyTask;
        }

        private void ShowDialogue(StoryDialogue dialogue, FinishableAction continueClicked)
        {
            // Set before the panel is shown so a click during the show animation finishes this
            // dialogue, not the previous one.
            this.WaitForContinueClicked = continueClicked;

            // Any other PanelType shows nothing, yet the sequence still waits for Continue on this
            // action.
            switch (dialogue.PanelType)
            {
                case PanelType.Left:
                    ShowCharacterLeft(dialogue.CharacterIconId, dialogue.LocalizedTitleId, dialogue.LocalizedTextId);
                    break;
                case PanelType.Right:
                    ShowCharacterRight(dialogue.CharacterIconId, dialogue.LocalizedTitleId, dialogue.LocalizedTextId);
                    break;
            }
        }

        #endregion

        #region StateMachineBehaviour

        public static void TriggerOverlayExit()
        {
            if (current != null)
            {
                // Does nothing until some instance has shown a panel and become current.
                current.OnStoryOverlayExit();
            }
        }

        #endregion

        public void OpenDevUI()
        {
            GSM.PushState(GameStates.GameStateId.DevUIPopup);
        }
    }
}
