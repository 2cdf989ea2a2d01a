/*
 * Runs a scripted first-race tutorial as a chain of one-shot event handlers on a RaceStateEntry
 * and its StoryOverlay. RegisterEventHandlers attaches four entry handlers. Each later handler,
 * once fired, detaches itself and attaches the handler for the next step, so the tutorial's
 * progress is carried mostly by which delegates are subscribed at a given moment. Steps that must
 * wait are wrapped in small hand-written IEnumerator routines started through TaskManager; each
 * does one part, yields a WaitForSeconds or another routine's handle, then finishes. The chain
 * covers loading the story overlay, the gas pedal and launch, the mentor dialogues, gear-shift
 * practice, and a crash ending that either finishes the first race or restarts it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Crashers;
using Foundation;
using Selrania;
using Happy.UI;
using UnityEngine;
using UnityEngine.UI;


namespace Raltebex.Generated
{
    /// <summary>
    /// Most handlers below start by removing themselves from the event that called them. Removal
    /// with a freshly built delegate works because C# delegate equality compares target and method,
    /// so each step fires once per subscription.
    /// </summary>
    public class RaceIntro : CILRuntimeBase
    {
        /// <summary>
        /// Holds branch markers for the early-gear-shift routine. That routine pushes 0 when the
        /// player shifted within its 0.3 second window, then pops markers to decide how often to
        /// re-arm the early-reached handler.
        /// </summary>
        public Stack<int> BranchStack;

        /// <summary>
        /// Source of every event this class listens to and of all race and screen operations. It
        /// must be set before RegisterEventHandlers is called, since that method dereferences it.
        /// </summary>
        public RaceStateEntry RaceStateEntry;

        /// <summary>
        /// Null until the story-loaded handler copies it from RaceStateEntry. Handlers that use it
        /// are only attached after that point, except the crash routine, which checks it first.
        /// </summary>
        public StoryOverlay StoryOverlay;

        private GearShiftTiming GearShiftTiming;

        /// <summary>
        /// Counts gear shifts whose timing is neither Early nor Late. Reaching exactly 2 moves the
        /// tutorial on to the mentor's next line.
        /// </summary>
        private float PlayerShiftedAmount;

        /// <summary>
        /// Set by the user-shift handler during the 0.3 second window of the early-reached routine,
        /// which clears it before the window opens and reads it after the window closes.
        /// </summary>
        public bool PlayerShiftedSuperEarly;

        private float SloMoValue;

        /// <summary>
        /// Set from the ready event's argument only when the tutorial is allowed to run. It is used
        /// for every highlight arrow and every button lookup.
        /// </summary>
        public UI_Ingame IngameScreen;

        /// <summary>
        /// The gas pedal button found by id when the race starts. It holds the button-down
        /// subscription so that subscription can be removed again.
        /// </summary>
        public HappyButton GasPedalButton;

        /// <summary>
        /// Starts true in the constructor. It becomes false only once the player continues past the
        /// mentor line shown after two good shifts.
        /// </summary>
        internal bool GateIsOpen;

        /// <summary>
        /// Like the other thin wrappers, this only starts the matching routine through TaskManager
        /// under a fixed name; the routine does the work.
        /// </summary>
        public void Crashers_RaceStateEntry_OnLaunch(SteamLauncherTiming obj) {
            RaceIntro a = this;
            TaskManager.StartRoutine(a.Crashers_RaceStateEntry_OnLaunch_Co(obj), "RaceIntro.Crashers_RaceStateEntry_OnLaunch");
        }

        public void Crashers_RaceStateEntry_OnGearShiftEarlyReached() {
            RaceIntro a = this;
            TaskManager.StartRoutine(a.Crashers_RaceStateEntry_OnGearShiftEarlyReached_Co(), "RaceIntro.Crashers_RaceStateEntry_OnGearShiftEarlyReached");
        }

        public void Crashers_RaceStateEntry_OnCarPornFinished() {
            RaceIntro a = this;
            TaskManager.StartRoutine(a.Crashers_RaceStateEntry_OnCarPornFinished_Co(), "RaceIntro.Crashers_RaceStateEntry_OnCarPornFinished");
        }

        /// <summary>
        /// Handles a practice shift. Example: a first shift whose timing string is neither Early
        /// nor Late raises the count from 0 to 1. That is not 2, so the handler logs, calls
        /// Utils.Forward and re-arms the early-reached handler for another try. A second such shift
        /// makes the count 2 and shows the mentor line instead.
        /// </summary>
        public void Crashers_RaceStateEntry_OnGearShift(GearShiftTiming timing, int gear) {
            RaceStateEntry.OnGearShift -= new RaceStateEntry.GearShiftDelegate(Crashers_RaceStateEntry_OnGearShift);
            RaceStateEntry.SetScreenElementAlpha("HIGHLIGHTARROW_GearShift", IngameScreen, 0f);
            // Timing is compared as text, so only the exact strings produced for Early and Late
            // are kept out of the count.
            string str = StringFunctions.ToString(timing);
            string str2 = StringFunctions.MergeStrings("Gearshift hit with Timing:", str);
            LogFunctions.FeedbackLog(str2, LogFunctions.LogType.Log);
            if (!StringFunctions.CompareStrings(str, "Early", StringCompareMode.Equal)) {
                if (!StringFunctions.CompareStrings(str, "Late", StringCompareMode.Equal)) {
                    float a = FractionStandardLibrary.Add_Float(PlayerShiftedAmount, 1f);
                    PlayerShiftedAmount = a;
                }
            }
            // On both paths, slow motion is set to 1 and the overlay is hidden first. The success
            // path then sets slow motion back to 0 while the mentor speaks.
            RaceStateEntry.EnableSlowMotion(1f);
            StoryOverlay.CorrectAnimationSpeed();
            StoryOverlay.HideStoryOverlay();
            if (FractionStandardLibrary.Equal_Float(2f, PlayerShiftedAmount)) {
                StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_7_Mentor");
                StoryOverlay.FadeOutMusic();
                RaceStateEntry.EnableSlowMotion(0f);
            }
            else {
                LogFunctions.FeedbackLog("Player didnt get it - again!", LogFunctions.LogType.Log);
                Utils.Forward();
                // Re-subscribing here is what lets the player try again. The early-reached routine
                // then either waits for a user shift or shows the shift prompt.
                RaceStateEntry.OnGearShiftEarlyReached += new Action(Crashers_RaceStateEntry_OnGearShiftEarlyReached);
                return;
            }
            // Only the success path reaches this point, so the plain continue handler is attached
            // only once the mentor line is up.
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked);
            // GateIsOpen is cleared only by the continue handler attached just above. On arrival
            // here it is therefore still true from the constructor unless that handler has already
            // run once.
            if (GateIsOpen) {
                RaceStateEntry.EnableSlowMotion(0f);
            }
        }

        /// <summary>
        /// Records that the player shifted on their own, and removes itself so only the first shift
        /// in the window counts. The early-reached routine also removes it when the window closes;
        /// that does nothing if it is already gone, since removing an absent delegate has no
        /// effect.
        /// </summary>
        public void Crashers_RaceStateEntry_OnGearShiftByUser(GearShiftTiming timing, int gear) {
            RaceStateEntry.OnGearShiftByUser -= new RaceStateEntry.GearShiftDelegate(Crashers_RaceStateEntry_OnGearShiftByUser);
            PlayerShiftedSuperEarly = true;
        }

        /// <summary>
        /// Ends the two-shift mentor line: music comes back, slow motion is turned off, the overlay
        /// is hidden and the gate is closed.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked);
            StoryOverlay.RestartMusic();
            RaceStateEntry.DisableSlowMotion();
            StoryOverlay.HideStoryOverlay();
            GateIsOpen = false;
        }

        /// <summary>
        /// Attached by the crash routine when the player lost. Its routine resumes the game end for
        /// a restart.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_1() {
            RaceIntro a = this;
            TaskManager.StartRoutine(a.Crashers_StoryOverlay_OnContinuClicked_1_Co(), "RaceIntro.Crashers_StoryOverlay_OnContinuClicked_1");
        }

        /// <summary>
        /// Second line of the winner's ending. It shows the boss again and hands the next continue
        /// to the routine that finishes the first race.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_2() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_2);
            StoryOverlay.ShowCharacterRight("Char_Eagle", "Eagle_Driver", "Intro_8B_Boss");
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_6);
        }

        /// <summary>
        /// Attached in RegisterEventHandlers and removed only by UnregisterEventHandlers, so every
        /// crash while registered starts a new ending routine.
        /// </summary>
        public void Crashers_RaceStateEntry_OnCrash(bool playerIsWinner, float playerIF, float enemyIF, string raceId) {
            RaceIntro a = this;
            TaskManager.StartRoutine(a.Crashers_RaceStateEntry_OnCrash_Co(playerIsWinner, playerIF, enemyIF, raceId), "RaceIntro.Crashers_RaceStateEntry_OnCrash");
        }

        /// <summary>
        /// Continue after the intro line shown when no first race has started yet. It starts the
        /// first race with a 3 second countdown delay and highlights the gas pedal.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_3() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_3);
            StoryOverlay.HideStoryOverlay();
            RaceStateEntry.StartFirstRace();
            IngameScreen.SetCountDownDelay(3f);
            RaceStateEntry.SetScreenElementAlpha("HIGHLIGHTARROW_GasPedal", IngameScreen, 1f);
            HappyButton a = RaceStateEntry.GetButtonById("BTN_GasPedal", IngameScreen);
            GasPedalButton = a;
            // If the button cannot be found, no button-down handler is attached and this path
            // never arms the launch step.
            if (Utils.IsObjectValid(a)) {
                GasPedalButton.OnButtonDown += new Action(Happy_UI_HappyButton_OnButtonDown);
            }
        }

        /// <summary>
        /// Entry point once the race screen is ready. SetTutorialRunning, given the race state's
        /// name, decides whether the tutorial runs. If it returns false, the tutorial tree is
        /// finished at once and IngameScreen stays unset.
        /// </summary>
        public void Crashers_RaceStateEntry_OnRaceStateTutorialIsReady(UI_Ingame obj) {
            RaceStateEntry.OnRaceStateTutorialIsReady -= new Action<UI_Ingame>(Crashers_RaceStateEntry_OnRaceStateTutorialIsReady);
            RaceStateEntry.LogFunnelEvent("nuf", "1st_race_load.png");
            string name = RaceStateEntry.name;
            if (RaceStateEntry.SetTutorialRunning(name)) {
                IngameScreen = obj;
                // The next step waits for the OnCarPornFinished event before loading the story
                // overlay.
                RaceStateEntry.OnCarPornFinished += new Action(Crashers_RaceStateEntry_OnCarPornFinished);
            }
            else {
                RaceStateEntry.TreeFinished();
            }
        }

        /// <summary>
        /// First press of the gas pedal. It moves the highlight from the pedal to the speedometer
        /// and arms the launch step.
        /// </summary>
        public void Happy_UI_HappyButton_OnButtonDown() {
            GasPedalButton.OnButtonDown -= new Action(Happy_UI_HappyButton_OnButtonDown);
            RaceStateEntry.LogFunnelEvent("nuf", "1st_race_tacho_tip.png");
            RaceStateEntry.SetScreenElementAlpha("HIGHLIGHTARROW_GasPedal", IngameScreen, 0f);
            RaceStateEntry.SetScreenElementAlpha("HIGHLIGHTARROW_Speedometer", IngameScreen, 1f);
            RaceStateEntry.OnLaunch += new Action<SteamLauncherTiming>(Crashers_RaceStateEntry_OnLaunch);
        }

        /// <summary>
        /// Continue after the intro line shown when the first race had already started. It performs
        /// the same race start as Crashers_StoryOverlay_OnContinuClicked_3.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_4() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_4);
            StoryOverlay.HideStoryOverlay();
            RaceStateEntry.StartFirstRace();
            IngameScreen.SetCountDownDelay(3f);
            RaceStateEntry.SetScreenElementAlpha("HIGHLIGHTARROW_GasPedal", IngameScreen, 1f);
            HappyButton a = RaceStateEntry.GetButtonById("BTN_GasPedal", IngameScreen);
            GasPedalButton = a;
            if (Utils.IsObjectValid(a)) {
                GasPedalButton.OnButtonDown += new Action(Happy_UI_HappyButton_OnButtonDown);
            }
        }

        /// <summary>
        /// Continue on the shift prompt. It hides the overlay and waits for the overlay to finish
        /// exiting before going on.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_5() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_5);
            StoryOverlay.HideStoryOverlay();
            StoryOverlay.OnStoryOverlayExit += new Action(Crashers_StoryOverlay_OnStoryOverlayExit);
        }

        /// <summary>
        /// Once the overlay is gone, slow motion returns to 1, music restarts, and the next gear
        /// shift is handled by Crashers_RaceStateEntry_OnGearShift.
        /// </summary>
        public void Crashers_StoryOverlay_OnStoryOverlayExit() {
            StoryOverlay.OnStoryOverlayExit -= new Action(Crashers_StoryOverlay_OnStoryOverlayExit);
            RaceStateEntry.EnableSlowMotion(1f);
            StoryOverlay.RestartMusic();
            RaceStateEntry.OnGearShift += new RaceStateEntry.GearShiftDelegate(Crashers_RaceStateEntry_OnGearShift);
        }

        /// <summary>
        /// Last line of the winner's ending. Its routine resumes the game end for the result
        /// screen.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_6() {
            RaceIntro a = this;
            TaskManager.StartRoutine(a.Crashers_StoryOverlay_OnContinuClicked_6_Co(), "RaceIntro.Crashers_StoryOverlay_OnContinuClicked_6");
        }

        /// <summary>
        /// Starts the mentor walk-through of the top bar. Each continue handler from here through
        /// Crashers_StoryOverlay_OnContinuClicked_15 shows a mentor line, moves the highlight arrow
        /// where needed, and attaches its successor.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_7() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_7);
            RaceStateEntry.SetScreenElementAlpha("HIGHLIGHTARROW_ProgressBar", IngameScreen, 1f);
            StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "TOPBAR_MENTOR_02");
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_8);
        }

        public void Crashers_StoryOverlay_OnContinuClicked_8() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_8);
            RaceStateEntry.SetScreenElementAlpha("HIGHLIGHTARROW_ProgressBar", IngameScreen, 0f);
            RaceStateEntry.SetScreenElementAlpha("HIGHLIGHTARROW_EnemyProgress", IngameScreen, 1f);
            StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "TOPBAR_MENTOR_03");
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_9);
        }

        public void Crashers_StoryOverlay_OnContinuClicked_9() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_9);
            RaceStateEntry.SetScreenElementAlpha("HIGHLIGHTARROW_EnemyProgress", IngameScreen, 0f);
            RaceStateEntry.SetScreenElementAlpha("HIGHLIGHTARROW_PlayerProgress", IngameScreen, 1f);
            StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "TOPBAR_MENTOR_04");
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_10);
        }

        public void Crashers_StoryOverlay_OnContinuClicked_10() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_10);
            RaceStateEntry.SetScreenElementAlpha("HIGHLIGHTARROW_PlayerProgress", IngameScreen, 0f);
            RaceStateEntry.SetScreenElementAlpha("HIGHLIGHTARROW_PerfectRunPanel", IngameScreen, 1f);
            StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "TOPBAR_MENTOR_05");
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_11);
        }

        /// <summary>
        /// Logs a funnel event in the middle of the dialogue; no highlight changes at this step.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_11() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_11);
            RaceStateEntry.LogFunnelEvent("nuf", "1st_race_slowmo_ui_mid_talking.png");
            StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "TOPBAR_MENTOR_06");
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_12);
        }

        public void Crashers_StoryOverlay_OnContinuClicked_12() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_12);
            StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "TOPBAR_MENTOR_07");
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_13);
        }

        public void Crashers_StoryOverlay_OnContinuClicked_13() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_13);
            StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "TOPBAR_MENTOR_08");
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_14);
        }

        public void Crashers_StoryOverlay_OnContinuClicked_14() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_14);
            StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "TOPBAR_MENTOR_09");
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_15);
        }

        public void Crashers_StoryOverlay_OnContinuClicked_15() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_15);
            StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "TOPBAR_MENTOR_10");
            // The perfect-run highlight is cleared together with the last mentor line.
            RaceStateEntry.SetScreenElementAlpha("HIGHLIGHTARROW_PerfectRunPanel", IngameScreen, 0f);
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_16);
        }

        /// <summary>
        /// Ends the walk-through: it shows the floating call to action again, returns slow motion
        /// to 1 and restarts music. No further continue handler is attached here.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_16() {
            StoryOverlay.OnContinuClicked -= new Action(Crashers_StoryOverlay_OnContinuClicked_16);
            StoryOverlay.ShowFloatingCTA("INTRO_6_CTA", new Vector2(220f, 140f), new Vector2(600f, 170f));
            RaceStateEntry.EnableSlowMotion(1f);
            StoryOverlay.RestartMusic();
            RaceStateEntry.LogFunnelEvent("nuf", "1st_race_slowmo_ui_game_restart.png");
        }

        /// <summary>
        /// Stays attached for the whole registration. Any user gear shift hides the throbbing
        /// gear-shift hint that the launch routine enabled.
        /// </summary>
        public void Crashers_RaceStateEntry_OnGearShiftByUser_1(GearShiftTiming timing, int gear) {
            Graphic arg = RaceStateEntry.GetScreenElementById("THROBBING_GearShift", IngameScreen);
            GameObject arg2 = arg.gameObject;
            RaceStateEntry.DisableGameObject(arg2);
        }

        /// <summary>
        /// Takes the overlay from RaceStateEntry, then picks the opening line. It shows Intro_5
        /// with handler 4 when the first race was already started, otherwise Intro_3 with handler
        /// 3.
        /// </summary>
        public void Crashers_TutorialStateEntry_OnStoryLoaded() {
            StoryOverlay story = RaceStateEntry.StoryOverlay;
            StoryOverlay = story;
            if (RaceStateEntry.GetIsFirstRaceStarted()) {
                StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_5_Mentor");
                StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_4);
                return;
            }
            StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_3_Mentor");
            StoryOverlay.OnContinuClicked += new Action(Crashers_StoryOverlay_OnContinuClicked_3);
        }

        /// <summary>
        /// Subscribes the four entry handlers; all later steps are attached by the handlers
        /// themselves. Calling this twice attaches each handler twice, since C# events keep
        /// duplicate subscriptions.
        /// </summary>
        public void RegisterEventHandlers() {
            RaceStateEntry.OnCrash += new RaceStateEntry.CrashDelegate(Crashers_RaceStateEntry_OnCrash);
            RaceStateEntry.OnRaceStateTutorialIsReady += new Action<UI_Ingame>(Crashers_RaceStateEntry_OnRaceStateTutorialIsReady);
            RaceStateEntry.OnGearShiftByUser += new RaceStateEntry.GearShiftDelegate(Crashers_RaceStateEntry_OnGearShiftByUser_1);
            RaceStateEntry.OnStoryLoaded += new Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }

        /// <summary>
        /// Removes only the four entry handlers. Step handlers attached by the chain stay
        /// subscribed.
        /// </summary>
        public void UnregisterEventHandlers() {
            RaceStateEntry.OnCrash -= new RaceStateEntry.CrashDelegate(Crashers_RaceStateEntry_OnCrash);
            RaceStateEntry.OnRaceStateTutorialIsReady -= new Action<UI_Ingame>(Crashers_RaceStateEntry_OnRaceStateTutorialIsReady);
            RaceStateEntry.OnGearShiftByUser -= new RaceStateEntry.GearShiftDelegate(Crashers_RaceStateEntry_OnGearShiftByUser_1);
            RaceStateEntry.OnStoryLoaded -= new Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }

        /// <summary>
        /// Each _Co method only builds its routine object and fills in owner plus any event
        /// arguments. Nothing runs until TaskManager advances the routine.
        /// </summary>
        private IEnumerator Crashers_RaceStateEntry_OnLaunch_Co(SteamLauncherTiming obj) {
        OnLaunchRoutine a = new OnLaunchRoutine();
            a.owner = this;
            a.obj = obj;
            return a;
        }

        private IEnumerator Crashers_RaceStateEntry_OnGearShiftEarlyReached_Co() {
        OnGearShiftEarlyReachedRoutine a = new OnGearShiftEarlyReachedRoutine();
            a.owner = this;
            return a;
        }

        private IEnumerator Crashers_RaceStateEntry_OnCarPornFinished_Co() {
        OnCarPornFinishedRoutine a = new OnCarPornFinishedRoutine();
            a.owner = this;
            return a;
        }

        private IEnumerator Crashers_StoryOverlay_OnContinuClicked_1_Co() {
        OnContinuClicked1Routine a = new OnContinuClicked1Routine();
            a.owner = this;
            return a;
        }

        private IEnumerator Crashers_RaceStateEntry_OnCrash_Co(bool playerIsWinner, float playerIF, float enemyIF, string raceId) {
        OnCrashRoutine a = new OnCrashRoutine();
            a.owner = this;
            a.playerIsWinner = playerIsWinner;
            a.playerIF = playerIF;
            a.enemyIF = enemyIF;
            a.raceId = raceId;
            return a;
        }

        private IEnumerator Crashers_StoryOverlay_OnContinuClicked_6_Co() {
        OnContinuClicked6Routine a = new OnContinuClicked6Routine();
            a.owner = this;
            return a;
        }

        public RaceIntro() {
            BranchStack = new Stack<int>();
            GateIsOpen = true;
        }

        /// <summary>
        /// Launch step, split around a 7 second wait.
        /// </summary>
        private sealed class OnLaunchRoutine : IEnumerator {
            internal int state;
            internal object current;
            internal RaceIntro owner;
            internal SteamLauncherTiming obj;
            internal Graphic throbbingElement;
            internal GameObject throbbingObject;

            public OnLaunchRoutine() {
            }

            public void Reset() {
            }

            object IEnumerator.Current {
                get {
                    return this.current;
                }
            }

            /// <summary>
            /// State 0 runs up to the wait and sets state 1. State 1 runs the rest and returns
            /// false to end the routine.
            /// </summary>
            public bool MoveNext() {
                switch (this.state) {
                    default:
                        return false;
                    case 0:
                        this.owner.RaceStateEntry.OnLaunch -= new Action<SteamLauncherTiming>(this.owner.Crashers_RaceStateEntry_OnLaunch);
                        this.owner.StoryOverlay.HideStoryOverlay();
                        this.owner.RaceStateEntry.SetScreenElementAlpha("HIGHLIGHTARROW_Speedometer", this.owner.IngameScreen, 0f);
                        this.owner.StoryOverlay.ShowFloatingCTA("INTRO_6_CTA", new Vector2(220f, 140f), new Vector2(600f, 170f));
                        this.owner.RaceStateEntry.LogFunnelEvent("nuf", "1st_race_shift_tip.png");
                        // The throbbing hint enabled here is disabled by
                        // Crashers_RaceStateEntry_OnGearShiftByUser_1 on any user shift.
                        this.throbbingElement = this.owner.RaceStateEntry.GetScreenElementById("THROBBING_GearShift", this.owner.IngameScreen);
                        this.throbbingObject = this.throbbingElement.gameObject;
                        this.owner.RaceStateEntry.EnableGameObject(this.throbbingObject);
                        // WaitForSeconds counts Unity's scaled time.
                        this.current = new WaitForSeconds(7f);
                        this.state = 1;
                        return true;
                    case 1:
                        this.owner.StoryOverlay.FadeOutMusic();
                        // After the wait, slow motion drops to 0 and the first top-bar mentor line
                        // opens the walk-through.
                        this.owner.RaceStateEntry.EnableSlowMotion(0f);
                        this.owner.RaceStateEntry.LogFunnelEvent("nuf", "1st_race_slowmo_ui.png");
                        this.owner.StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "TOPBAR_MENTOR_01");
                        this.owner.StoryOverlay.OnContinuClicked += new Action(this.owner.Crashers_StoryOverlay_OnContinuClicked_7);
                        return false;
                }
            }
        }

        /// <summary>
        /// Gives the player 0.3 seconds after the early shift point to shift on their own before
        /// the tutorial steps in.
        /// </summary>
        private sealed class OnGearShiftEarlyReachedRoutine : IEnumerator {
            internal int state;
            internal object current;
            internal RaceIntro owner;

            public OnGearShiftEarlyReachedRoutine() {
            }

            public void Reset() {
            }

            object IEnumerator.Current {
                get {
                    return this.current;
                }
            }

            public bool MoveNext() {
                switch (this.state) {
                    default:
                        return false;
                    case 0:
                        this.owner.RaceStateEntry.OnGearShiftEarlyReached -= new Action(this.owner.Crashers_RaceStateEntry_OnGearShiftEarlyReached);
                        // The user-shift listener is attached before the flag is cleared and the
                        // wait begins, so any shift during the window sets the flag.
                        this.owner.RaceStateEntry.OnGearShiftByUser += new RaceStateEntry.GearShiftDelegate(this.owner.Crashers_RaceStateEntry_OnGearShiftByUser);
                        // Cleared here so that a shift from an earlier window cannot count for
                        // this one.
                        this.owner.PlayerShiftedSuperEarly = false;
                        this.current = new WaitForSeconds(0.3f);
                        this.state = 1;
                        return true;
                    case 1:
                        // Detaching after the wait closes the window; shifts after this point no
                        // longer set the flag.
                        this.owner.RaceStateEntry.OnGearShiftByUser -= new RaceStateEntry.GearShiftDelegate(this.owner.Crashers_RaceStateEntry_OnGearShiftByUser);
                        // Shifted in time: push a marker so the loop below re-arms this step for
                        // the next shift point. Not in time: pause with slow motion 0, show the
                        // shift prompt and highlight, and hand the continue to handler 5.
                        if (this.owner.PlayerShiftedSuperEarly) {
                            this.owner.BranchStack.Push(0);
                            this.owner.SloMoValue = 1f;
                        }
                        else {
                            this.owner.StoryOverlay.FadeOutMusic();
                            this.owner.StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "INTRO_6_CTA");
                            this.owner.RaceStateEntry.LogFunnelEvent("nuf", "1st_race_shift_tip.png");
                            this.owner.RaceStateEntry.SetScreenElementAlpha("HIGHLIGHTARROW_GearShift", this.owner.IngameScreen, 1f);
                            this.owner.RaceStateEntry.EnableSlowMotion(0f);
                            this.owner.StoryOverlay.OnContinuClicked += new Action(this.owner.Crashers_StoryOverlay_OnContinuClicked_5);
                        }
                        // Pop runs as part of the loop test, so each pass removes one marker. The
                        // loop ends on an empty stack or on the first non-zero marker. Example:
                        // after one in-time shift the stack is [0], so Forward is called and the
                        // handler is re-attached once, leaving the stack empty.
                        while (this.owner.BranchStack.Count != 0 && this.owner.BranchStack.Pop() == 0) {
                            Utils.Forward();
                            this.owner.RaceStateEntry.OnGearShiftEarlyReached += new Action(this.owner.Crashers_RaceStateEntry_OnGearShiftEarlyReached);
                        }
                        return false;
                }
            }
        }

        /// <summary>
        /// Loads the story overlay after the intro sequence has finished.
        /// </summary>
        private sealed class OnCarPornFinishedRoutine : IEnumerator {
            internal int state;
            internal object current;
            internal RaceIntro owner;
            internal YieldInstruction local;

            public OnCarPornFinishedRoutine() {
            }

            public void Reset() {
            }

            object IEnumerator.Current {
                get {
                    return this.current;
                }
            }

            public bool MoveNext() {
                switch (this.state) {
                    default:
                        return false;
                    case 0:
                        this.owner.RaceStateEntry.OnCarPornFinished -= new Action(this.owner.Crashers_RaceStateEntry_OnCarPornFinished);
                        // The routine yields the value TaskManager.StartRoutine returns for the
                        // loading routine, so its second step runs only when Unity resumes it
                        // after that yield. The second step does nothing more.
                        this.local = TaskManager.StartRoutine(this.owner.RaceStateEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                        this.current = this.local;
                        this.state = 1;
                        return true;
                    case 1:
                        return false;
                }
            }
        }

        /// <summary>
        /// Restart path after a lost race.
        /// </summary>
        private sealed class OnContinuClicked1Routine : IEnumerator {
            internal int state;
            internal object current;
            internal RaceIntro owner;

            public OnContinuClicked1Routine() {
            }

            public void Reset() {
            }

            object IEnumerator.Current {
                get {
                    return this.current;
                }
            }

            public bool MoveNext() {
                switch (this.state) {
                    default:
                        return false;
                    case 0:
                        this.owner.StoryOverlay.OnContinuClicked -= new Action(this.owner.Crashers_StoryOverlay_OnContinuClicked_1);
                        this.owner.RaceStateEntry.DisableSlowMotion();
                        this.owner.StoryOverlay.HideStoryOverlay();
                        this.owner.StoryOverlay.CorrectAnimationSpeed();
                        // The 0.1 second wait separates hiding the overlay from resuming the game
                        // end; the result routine uses the same timing.
                        this.current = new WaitForSeconds(0.1f);
                        this.state = 1;
                        return true;
                    case 1:
                        this.owner.RaceStateEntry.ResumeGameEndForRestart();
                        this.owner.RaceStateEntry.TreeFinished();
                        return false;
                }
            }
        }

        /// <summary>
        /// Ending after a crash. It validates the two objects, pauses the game end for 0.5 seconds,
        /// then branches on whether the player won.
        /// </summary>
        private sealed class OnCrashRoutine : IEnumerator {
            internal int state;
            internal object current;
            internal RaceIntro owner;
            internal bool playerIsWinner;
            internal float playerIF;
            internal float enemyIF;
            internal string raceId;
            internal bool storyOverlayValid;
            internal bool raceStateValid;

            public OnCrashRoutine() {
            }

            public void Reset() {
            }

            object IEnumerator.Current {
                get {
                    return this.current;
                }
            }

            public bool MoveNext() {
                switch (this.state) {
                    default:
                        return false;
                    case 0:
                        // If either object is invalid, an error naming it is logged and the
                        // routine stops without pausing the game end or attaching a handler.
                        this.storyOverlayValid = Utils.IsObjectValid(this.owner.StoryOverlay);
                        if (this.storyOverlayValid) {
                            this.raceStateValid = Utils.IsObjectValid(this.owner.RaceStateEntry);
                            if (this.raceStateValid) {
                                this.owner.StoryOverlay.HideStoryOverlay();
                                this.owner.StoryOverlay.FadeOutMusic();
                                this.owner.RaceStateEntry.PauseGameEnd();
                                this.current = new WaitForSeconds(0.5f);
                                this.state = 1;
                                return true;
                            }
                        }
                        else {
                            FractionStandardLibrary.LogError("CRAS-9535 Story Overlay NULL");
                            return false;
                        }
                        FractionStandardLibrary.LogError("CRAS-9535 RaceState NULL");
                        return false;
                    case 1:
                        // Winner: pedestrians are enabled and the boss dialogue begins with
                        // handler 2. Loser: a mentor line is shown with handler 1, which leads to
                        // a restart.
                        if (this.playerIsWinner) {
                            this.owner.RaceStateEntry.LogFunnelEvent("nuf", "1st_race_end_screen.png");
                            this.owner.RaceStateEntry.EnablePedestrians();
                            this.owner.StoryOverlay.ShowCharacterRight("Char_Eagle", "Eagle_Driver", "Intro_8_Boss");
                            this.owner.StoryOverlay.OnContinuClicked += new Action(this.owner.Crashers_StoryOverlay_OnContinuClicked_2);
                        }
                        else {
                            this.owner.StoryOverlay.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "Intro_7a_Mentor");
                            this.owner.StoryOverlay.CorrectAnimationSpeed();
                            this.owner.StoryOverlay.OnContinuClicked += new Action(this.owner.Crashers_StoryOverlay_OnContinuClicked_1);
                        }
                        return false;
                }
            }
        }

        /// <summary>
        /// Result path after a won race. It has the same timing as the restart routine, but it
        /// resumes the game end for the result and marks the first race finished before ending the
        /// tree.
        /// </summary>
        private sealed class OnContinuClicked6Routine : IEnumerator {
            internal int state;
            internal object current;
            internal RaceIntro owner;

            public OnContinuClicked6Routine() {
            }

            public void Reset() {
            }

            object IEnumerator.Current {
                get {
                    return this.current;
                }
            }

            public bool MoveNext() {
                switch (this.state) {
                    default:
                        return false;
                    case 0:
                        this.owner.StoryOverlay.OnContinuClicked -= new Action(this.owner.Crashers_StoryOverlay_OnContinuClicked_6);
                        this.owner.RaceStateEntry.DisableSlowMotion();
                        this.owner.StoryOverlay.HideStoryOverlay();
                        this.owner.StoryOverlay.CorrectAnimationSpeed();
                        this.current = new WaitForSeconds(0.1f);
                        this.state = 1;
                        return true;
                    case 1:
                        this.owner.RaceStateEntry.ResumeGameEndForResult();
                        this.owner.RaceStateEntry.FinishFirstRace();
                        this.owner.RaceStateEntry.TreeFinished();
                        return false;
                }
            }
        }
    }
}
