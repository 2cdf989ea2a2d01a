/*
 * Re-raises race messages from the message hub as typed events for tutorial scripts, and lets
 * those scripts pause, resume or restart the end of the game. PostInject subscribes nine message
 * handlers, and UnloadTutorialEntry removes them by their stored tokens. Gear changes are labelled
 * user or automatic by a flag that the UI button message sets and the next changed-gear message
 * reads and clears. Initialise returns at once; a coroutine waits for the race UI and then raises
 * the ready event with it. The GameEndPaused flag, set and cleared by the pause and resume calls,
 * blocks RestartGame and FailedToStartTutorial while set.
 */
using System;
using System.Collections;
using Crashers.GameStates;
using Fraction;
using Happy.Messages;
using UnityEngine;
using Zenject;

namespace Crashers
{
    public class RaceStateEntry : TutorialStateEntry
    {
        /// <summary>
        /// every event here starts with an empty handler, so raising it needs no null check even
        /// when nothing has subscribed.
        /// </summary>
        [FractionEvent(Category = "Crashers/Load_API")]
        public event Action<UI_Ingame> OnRaceStateTutorialIsReady = (ingameScreen) => { };

        [FractionEvent(Category = "Crashers/Game_API")]
        public event Action OnGearShiftEarlyReached = () => { };

        [FractionEvent(Category = "Crashers/Game_API")]
        public event GearShiftDelegate OnGearShiftByUser = (gearShiftTiming, gear) => { };

        [FractionEvent(Category = "Crashers/Game_API")]
        public event GearShiftDelegate OnGearShift = (gearShiftTiming, gear) => { };

        [FractionEvent(Category = "Crashers/Game_API")]
        public event GearShiftDelegate OnAutomaticGearShift = (gearShiftTiming, gear) => { };

        [FractionEvent(Category = "Crashers/Game_API")]
        public event Action OnSteamLauncherPressed = () => { };

        [FractionEvent(Category = "Crashers/Game_API")]
        public event Action OnSteamLauncherReleased = () => { };

        [FractionEvent(Category = "Crashers/Game_API")]
        public event Action OnCarPornFinished = () => { };

        [FractionEvent(Category = "Crashers/Game_API")]
        public event Action OnCrashAreaEntered = () => { };

        [FractionEvent(Category = "Crashers/Game_API")]
        public event Action<SteamLauncherTiming> OnLaunch = timing => { };

        [FractionEvent(Category = "Crashers/Game_API")]
        public event CrashDelegate OnCrash = (playerIsWinner, playerIF, enemeyIF, raceId) => { };

        /// <summary>
        /// set by a gear-shift button press and read and cleared by the next changed-gear message,
        /// so one press labels one gear change.
        /// </summary>
        private bool GearShiftByUser;

        public UI_Ingame IngameScreen { get; private set; }

        /// <summary>
        /// each token is kept so that UnloadTutorialEntry can remove exactly the subscription made
        /// in PostInject.
        /// </summary>
        private HappyMessageSubscriptionToken GearShiftEarlyToken;
        private HappyMessageSubscriptionToken GearShiftUIToken;
        private HappyMessageSubscriptionToken SteamLauncherPressedToken;
        private HappyMessageSubscriptionToken SteamLauncherReleasedToken;
        private HappyMessageSubscriptionToken SteamLauncherLaunchedToken;
        private HappyMessageSubscriptionToken FinishCarPornToken;
        private HappyMessageSubscriptionToken GearShiftToken;
        private HappyMessageSubscriptionToken EnterCrashStateToken;
        private HappyMessageSubscriptionToken CrashToken;
        /// <summary>
        /// while true, RestartGame and FailedToStartTutorial return without acting; only
        /// ResumeGameEnd clears it.
        /// </summary>
        private bool GameEndPaused;

        /// <summary>
        /// Zenject calls this after injection, so MessageHub is available here; each subscription
        /// must stay paired with an Unsubscribe in UnloadTutorialEntry.
        /// </summary>
        [PostInject]
        public void PostInject()
        {
            GearShiftUIToken = MessageHub.Subscribe<GearShiftMessageUIButtonPressed>(TriggerGearShiftByUserEvent);
            GearShiftEarlyToken = MessageHub.Subscribe<GearShiftEarlyPointReachedMessage>(TriggerGearShiftEarlyPointReached);
            SteamLauncherPressedToken = MessageHub.Subscribe<SteamLauncherPressedMessage>(TriggerSteamLauncherPressed);
            SteamLauncherReleasedToken = MessageHub.Subscribe<SteamLauncherReleasedMessage>(TriggerSteamLauncherReleased);
            SteamLauncherLaunchedToken = MessageHub.Subscribe<SteamLauncherLaunchedMessage>(TriggerLauncheMessage);
            FinishCarPornToken = MessageHub.Subscribe<FinishCarPornMessage>(TriggerCarPornFinished);
            GearShiftToken = MessageHub.Subscribe<GearShiftMessageChangedGear>(TriggerGearShiftEvent);
            EnterCrashStateToken = MessageHub.Subscribe<EnterCrashStateMessage>(TriggerEnterCrashState);
            CrashToken = MessageHub.Subscribe<CrashMsg>(TriggerCrashMessage);
            // a race's tree still loaded when the race's result is shown (a won SecondRace, the race counter) ends with the race
            OnResultStateIsReady += loaderId => TreeFinished();
        }

        public override void UnloadTutorialEntry()
        {
            // the handlers are removed before the base unload, so no message reaches this entry
            // once it is torn down.
            MessageHub.Unsubscribe<GearShiftMessageUIButtonPressed>(GearShiftUIToken);
            MessageHub.Unsubscribe<GearShiftEarlyPointReachedMessage>(GearShiftEarlyToken);
            MessageHub.Unsubscribe<SteamLauncherPressedMessage>(SteamLauncherPressedToken);
            MessageHub.Unsubscribe<SteamLauncherReleasedMessage>(SteamLauncherReleasedToken);
            MessageHub.Unsubscribe<SteamLauncherLaunchedMessage>(SteamLauncherLaunchedToken);
            MessageHub.Unsubscribe<FinishCarPornMessage>(FinishCarPornToken);
            MessageHub.Unsubscribe<GearShiftMessageChangedGear>(GearShiftToken);
            MessageHub.Unsubscribe<EnterCrashStateMessage>(EnterCrashStateToken);
            MessageHub.Unsubscribe<CrashMsg>(CrashToken);
            base.UnloadTutorialEntry();
        }

        /// <summary>
        /// static, so every RaceStateEntry instance shares this one flag and it keeps its value
        /// when the entry is reloaded.
        /// </summary>
        private static bool IsFirstRaceStarted;

        [FractionFunction]
        public void StartFirstRace()
        {
            IsFirstRaceStarted = true;
        }

        [FractionFunction]
        public void FinishFirstRace()
        {
            IsFirstRaceStarted = false;
        }

        [FractionFunction]
        public bool GetIsFirstRaceStarted()
        {
            return IsFirstRaceStarted;
        }

        [FractionFunction]
        public string NextInteractablePosition(InteractableData interactable)
        {
            // a zero offset counts as left, for example 0.5 gives "Right" while 0 and -1 give
            // "Left".
            return interactable.PositionOffsetToSide > 0 ? "Right" : "Left";
        }

        [FractionFunction]
        public void RestartGame()
        {
            // a restart requested while the game end is paused is dropped, not queued.
            if(GameEndPaused) return;

            if (MessageHub == null)
                Debug.LogError("CRAS-9535 MessageHub NULL");

            MessageHub.Publish(new GotoGSMState<GameStateId>(this, GameStateId.RestartGame, false, false));
        }

        [FractionFunction]
        public void FailedToStartTutorial()
        {
            if(GameEndPaused) return;

            // the failure is recorded on the static TutorialState flag, not on this entry.
            TutorialState.FailedTutorialStart = true;
        }

        [FractionFunction]
        public void PauseGameEnd()
        {
            GameEndPaused = true;

            if (MessageHub == null)
                Debug.LogError("CRAS-9535 MessageHub NULL");

            // tells other listeners that the game end is paused; ResumeGameEnd publishes the same
            // message with false.
            MessageHub.Publish(new PauseGameEndMessage(this, true));
        }

        [FractionFunction]
        public void ResumeGameEndForRestart()
        {
            // resuming must come first, because RestartGame returns early while GameEndPaused is
            // still true.
            ResumeGameEnd();
            RestartGame();
        }

        [FractionFunction]
        public void ResumeGameEndForResult()
        {
            if (MessageHub == null)
                Debug.LogError("CRAS-9535 MessageHub NULL");
            
            ResumeGameEnd();           
            
            // after resuming, this announces that the player's crash is finished, letting the game
            // move on towards the result.
            MessageHub.Publish(new CrashFinishedMsg(this, CarProvider.CarRole.Player));
        }

        /// <summary>
        /// private, so it is reached only through the two public resume calls.
        /// </summary>
        private void ResumeGameEnd()
        {
            GameEndPaused = false;            
            MessageHub.Publish(new PauseGameEndMessage(this, false));
        }


        private void TriggerCrashMessage(CrashMsg message)
        {
            // a tie counts as a player win, for example forces 10 and 10 give true, while 8
            // against 10 gives false.
            bool playerIsWinner = message.PlayerImpactForce >= message.EnemyImpactForce;
            // the race id comes from the race selected in the tutorial state at the moment of the
            // crash.
            string raceId = TutorialState.SelectedRaceData.RaceId;

            OnCrash(playerIsWinner, message.PlayerImpactForce, message.EnemyImpactForce, raceId);
        }

        private void TriggerEnterCrashState(EnterCrashStateMessage obj)
        {
            OnCrashAreaEntered();
        }

        private void TriggerCarPornFinished(FinishCarPornMessage obj)
        {
            OnCarPornFinished();
        }

        private void TriggerLauncheMessage(SteamLauncherLaunchedMessage message)
        {
            OnLaunch(message.Timing);
        }

        private void TriggerSteamLauncherPressed(SteamLauncherPressedMessage obj)
        {
            OnSteamLauncherPressed();
        }

        private void TriggerSteamLauncherReleased(SteamLauncherReleasedMessage message)
        {
            OnSteamLauncherReleased();
        }

        public override void Initialise(string loaderId)
        {
            base.Initialise(loaderId);
            // Initialise returns before the screen exists; OnRaceStateTutorialIsReady fires later
            // from the coroutine.
            StartCoroutine(Co_WaitForScreenToBeLoaded(loaderId));
        }

        private IEnumerator Co_WaitForScreenToBeLoaded(string loaderId)
        {
            // yield return null resumes on the next frame, so this polls once per frame and, with
            // no timeout, waits until the UI appears or the coroutine is stopped.
            while (!UISystem.HasActiveUIForState(ParentStateLoaderID))
                yield return null;

            var screen = UISystem.GetActiveUIForState(loaderId);
            IngameScreen = screen.GetComponent<UI_Ingame>();
            OnRaceStateTutorialIsReady(IngameScreen);
        }

        private void TriggerGearShiftEarlyPointReached(GearShiftEarlyPointReachedMessage obj)
        {
            OnGearShiftEarlyReached();
        }

        private void TriggerGearShiftEvent(GearShiftMessageChangedGear message)
        {
            // OnGearShift fires for every gear change, before the user or automatic split.
            OnGearShift(message.Timing, message.CarGear);

            // for example, a button press followed by a gear change raises OnGearShiftByUser,
            // while a gear change with no press before it raises OnAutomaticGearShift.
            if (GearShiftByUser)
            {
                OnGearShiftByUser(message.Timing, message.CarGear);
            }
            else
            {
                OnAutomaticGearShift(message.Timing, message.CarGear);
            }

            // clearing the flag means that a later gear change with no new press counts as
            // automatic.
            GearShiftByUser = false;
        }

        private void TriggerGearShiftByUserEvent(GearShiftMessageUIButtonPressed obj)
        {
            GearShiftByUser = true;
        }

        public delegate void CrashDelegate(bool playerIsWinner, float playerIF, float enemyIF, string raceId);
        public delegate void GearShiftDelegate(GearShiftTiming timing, int gear);
    }
}
