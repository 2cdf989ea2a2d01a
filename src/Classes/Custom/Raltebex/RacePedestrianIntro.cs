/*
 * Runs a pedestrian-hit tutorial during a race as a chain of one-shot event handlers on a
 * RaceStateEntry and its StoryOverlay. Each handler first detaches itself and then attaches the
 * next step, so the steps run strictly in order: tutorial ready, overlay load, story loaded,
 * car-porn finished, continue, launch, continue, overlay exit, lane change, interactable hit,
 * continue, continue, overlay exit. Handlers that need delays hand a coroutine to
 * TaskManager.StartRoutine. The stored side of the next interactable decides which arrow element,
 * mentor line and floating prompt are used. A crash at any stage marks the intro done and ends the
 * tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Crashers;
using Selrania;
using Foundation;
using Happy.UI;

namespace Raltebex.Generated
{
    /// <summary>
    /// RaceState must be set before RegisterEvents, since every handler and both register methods
    /// dereference it; StoryUI is filled only once the story overlay has loaded.
    /// </summary>
    public class RacePedestrianIntro : CILRuntimeBase
    {
        /// <summary>
        /// In this class only the ready coroutine uses it: it pushes a single 0 when the tutorial
        /// starts and pops it to run the overlay-load loop once, while an empty stack skips that
        /// loop.
        /// </summary>
        [SpecialName]
        public Stack<int> jumpTargets;
        
        /// <summary>
        /// Assigned from RaceState.StoryOverlay in the story-loaded handler; every later step reads
        /// it, so none of them may run before that handler.
        /// </summary>
        private StoryOverlay StoryUI;
        
        public RaceStateEntry RaceState;
        
        public InteractableHitTiming NewVar;
        
        /// <summary>
        /// Overwritten each time OnInteractableIsNext fires. The launch coroutine waits until it is
        /// valid, and the side tests below treat only the exact text "Right" as right and any other
        /// value as left.
        /// </summary>
        public string NextInteractableSide;
        
        /// <summary>
        /// Set to the UI passed to the ready handler just before the overlay load; later steps use
        /// it to look up screen elements and the gear-shift button.
        /// </summary>
        public UI_Ingame UIingame;
        
        /// <summary>
        /// First story beat after the story loads: shows the opening mentor line, then waits for
        /// Continue to attach the launch handler.
        /// </summary>
        public void Crashers_RaceStateEntry_OnCarPornFinished()
        {
            RaceState.OnCarPornFinished -= new System.Action(Crashers_RaceStateEntry_OnCarPornFinished);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "PedIntro_1_Mentor");
            StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked);
        }

        /// <summary>
        /// Stays attached for the whole tutorial, because only UnregisterEvents removes it. A crash
        /// at any stage records PedestrianIntroDone as UnlockedNew, fades the music and finishes
        /// the tree; the four arguments are ignored.
        /// </summary>
        public void Crashers_RaceStateEntry_OnCrash(bool playerIsWinner, float playerIF, float enemyIF, string raceId)
        {
            RaceState.SetPersistentUnlock(UnlockId.PedestrianIntroDone, UnlockState.UnlockedNew);
            StoryUI.FadeOutMusic();
            RaceState.TreeFinished();
        }

        /// <summary>
        /// Starts the launch coroutine, since the waits below cannot run inside a plain event
        /// handler.
        /// </summary>
        public void Crashers_RaceStateEntry_OnLaunch(SteamLauncherTiming obj)
        {
            RacePedestrianIntro a = this;
            TaskManager.StartRoutine(a.Crashers_RaceStateEntry_OnLaunch_Co(obj), "RacePedestrianIntro.Crashers_RaceStateEntry_OnLaunch");
        }

        private IEnumerator Crashers_RaceStateEntry_OnLaunch_Co(SteamLauncherTiming obj)
        {
            // Detaches first so a second launch event during the 1.7 second wait does not start
            // another copy.
            RaceState.OnLaunch -= new System.Action<SteamLauncherTiming>(Crashers_RaceStateEntry_OnLaunch);
            yield return new WaitForSeconds(1.7f);
            // Polls once per frame until the interactable-is-next handler has stored a valid side,
            // so no prompt is picked before the position is known.
            bool varr1 = Selrania.Utils.IsObjectValid(NextInteractableSide);
            while (!varr1)
            {
                yield return null;
                varr1 = Selrania.Utils.IsObjectValid(NextInteractableSide);
            }
            // Example: a stored "Right" enables the right arrow and line PedIntro_2_Mentor; "Left"
            // or any other text falls to the left arrow and PedIntro_2a_Mentor.
            bool varr2 = StringFunctions.CompareStrings(NextInteractableSide, "Right", StringCompareMode.Equal);
            if (varr2)
            {
                Graphic varr3 = RaceState.GetScreenElementById("THROBBING_RIGHT_mov", UIingame);
                RaceState.EnableCanvasObject(varr3);
                StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "PedIntro_2_Mentor");
            }
            else
            {
                Graphic varr4 = RaceState.GetScreenElementById("THROBBING_LEFT_mov", UIingame);
                RaceState.EnableCanvasObject(varr4);
                StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "PedIntro_2a_Mentor");
            }
            // Slow motion and the disabled gear shift hold the race until the player reacts; the
            // lane-change handler later turns slow motion off.
            RaceState.EnableSlowMotion(0f);
            RaceState.DisableButton("BTN_GearShift", UIingame);
            StoryUI.FadeOutMusic();
            StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_2);
        }

        /// <summary>
        /// Second beat: once the opening line is dismissed, logs the funnel step, hides the overlay
        /// and waits for the launch.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked()
        {
            StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked);
            RaceState.LogFunnelEvent("nuf", "vh_spectator_tip.png");
            StoryUI.HideStoryOverlay();
            // Attached only now, so a launch that happens before the opening line is dismissed
            // does not start the side prompt.
            RaceState.OnLaunch += new System.Action<SteamLauncherTiming>(Crashers_RaceStateEntry_OnLaunch);
        }

        /// <summary>
        /// Starts the hit coroutine so the short pause between the feedback and the next prompt can
        /// be awaited.
        /// </summary>
        public void Crashers_TutorialEntry_OnInteractableHit(InteractableHitTiming timing, InteractableType interactableType)
        {
            RacePedestrianIntro a = this;
            TaskManager.StartRoutine(a.Crashers_TutorialEntry_OnInteractableHit_Co(timing, interactableType), "RacePedestrianIntro.Crashers_TutorialEntry_OnInteractableHit");
        }

        private IEnumerator Crashers_TutorialEntry_OnInteractableHit_Co(InteractableHitTiming timing, InteractableType interactableType)
        {
            RaceState.OnInteractableHit -= new TutorialEntry.InteractableHitDelegate(Crashers_TutorialEntry_OnInteractableHit);
            RaceState.LogFunnelEvent("nuf", "vh_tap_left_tip.png");
            // Example: a timing whose text is "Perfect" passes the first test; "Good" fails the
            // first and passes the second; any other text leaves varr1 false and takes the missed
            // branch.
            string obj1 = StringFunctions.ToString(timing);
            bool varr1 = StringFunctions.CompareStrings(obj1, "Perfect", StringCompareMode.Equal);
            if (!varr1)
            {
                varr1 = StringFunctions.CompareStrings(obj1, "Good", StringCompareMode.Equal);
            }
            if (varr1)
            {
                LogFunctions.FeedbackLog("Pedestrian Hit", LogFunctions.LogType.Log);
                StoryUI.HideStoryOverlay();
                StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "PedIntro_4A_Mentor");
                // Both branches let the race run for 0.2 seconds with the gear shift enabled; the
                // lines after the branch then freeze it again until the next Continue.
                RaceState.EnableSlowMotion(1f);
                StoryUI.CorrectAnimationSpeed();
                RaceState.EnableButton("BTN_GearShift", UIingame);
                StoryUI.FadeOutMusic();
                yield return new WaitForSeconds(0.2f);
            }
            else
            {
                LogFunctions.FeedbackLog("Pedestrian Missed - Again", LogFunctions.LogType.Log);
                StoryUI.HideStoryOverlay();
                StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "PedIntro_4B_Mentor");
                RaceState.EnableSlowMotion(1f);
                StoryUI.CorrectAnimationSpeed();
                RaceState.EnableButton("BTN_GearShift", UIingame);
                StoryUI.FadeOutMusic();
                yield return new WaitForSeconds(0.2f);
            }
            RaceState.EnableSlowMotion(0f);
            RaceState.DisableButton("BTN_GearShift", UIingame);
            StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_1);
        }

        /// <summary>
        /// Shows the closing call-to-action and chains the last Continue handler.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_1()
        {
            StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_1);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "PedIntro_5_CTA");
            StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked_3);
        }

        /// <summary>
        /// Remains attached after it first fires, so NextInteractableSide follows the latest
        /// upcoming interactable for every later side test.
        /// </summary>
        public void Crashers_TutorialEntry_OnInteractableIsNext(InteractableData obj)
        {
            string varr1 = RaceState.NextInteractablePosition(obj);
            NextInteractableSide = varr1;
        }

        /// <summary>
        /// Detaches before hiding the overlay, so an exit raised again by HideStoryOverlay cannot
        /// re-enter this handler. It then shows the floating prompt for the stored side and waits
        /// for the lane change.
        /// </summary>
        public void Crashers_StoryOverlay_OnStoryOverlayExit()
        {
            StoryUI.OnStoryOverlayExit -= new System.Action(Crashers_StoryOverlay_OnStoryOverlayExit);
            RaceState.LogFunnelEvent("nuf", "vh_steer_left_tip.png");
            StoryUI.HideStoryOverlay();
            bool varr1 = StringFunctions.CompareStrings(NextInteractableSide, "Right", StringCompareMode.Equal);
            if (varr1)
            {
                // Both prompts share the same position and size; only the text key differs by
                // side.
                StoryUI.ShowFloatingCTA("PEDINTRO_3_CTA", new Vector2(-100f, 75f), new Vector2(600f, 125f));
            }
            else
            {
                StoryUI.ShowFloatingCTA("PEDINTRO_3A_CTA", new Vector2(-100f, 75f), new Vector2(600f, 125f));
            }
            RaceState.OnChangeLane += new System.Action(Crashers_TutorialEntry_OnChangeLane);
        }

        /// <summary>
        /// Waits for the overlay's exit instead of moving on here; the exit handler is attached
        /// only after the hide call returns.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_2()
        {
            StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_2);
            StoryUI.HideStoryOverlay();
            StoryUI.OnStoryOverlayExit += new System.Action(Crashers_StoryOverlay_OnStoryOverlayExit);
        }

        /// <summary>
        /// Uses the same "Right" test as the launch coroutine to pick which arrow to turn off, then
        /// restores normal speed and music and arms the hit handler.
        /// </summary>
        public void Crashers_TutorialEntry_OnChangeLane()
        {
            RaceState.OnChangeLane -= new System.Action(Crashers_TutorialEntry_OnChangeLane);
            bool varr1 = StringFunctions.CompareStrings(NextInteractableSide, "Right", StringCompareMode.Equal);
            if (varr1)
            {
                Graphic varr2 = RaceState.GetScreenElementById("THROBBING_RIGHT_mov", UIingame);
                RaceState.DisableCanvasObject(varr2);
            }
            else
            {
                Graphic varr3 = RaceState.GetScreenElementById("THROBBING_LEFT_mov", UIingame);
                RaceState.DisableCanvasObject(varr3);
            }
            RaceState.DisableSlowMotion();
            StoryUI.RestartMusic();
            RaceState.OnInteractableHit += new TutorialEntry.InteractableHitDelegate(Crashers_TutorialEntry_OnInteractableHit);
        }

        /// <summary>
        /// Ends the dialogue: logs, hides the overlay, restarts music and waits for the overlay
        /// exit to hand back control.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked_3()
        {
            StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked_3);
            RaceState.LogFunnelEvent("nuf", "vh_ped_bonus.png");
            StoryUI.HideStoryOverlay();
            StoryUI.RestartMusic();
            StoryUI.OnStoryOverlayExit += new System.Action(Crashers_StoryOverlay_OnStoryOverlayExit_1);
        }

        /// <summary>
        /// Starts the final coroutine so the 0.5 second pause before the last funnel log can be
        /// awaited.
        /// </summary>
        public void Crashers_StoryOverlay_OnStoryOverlayExit_1()
        {
            RacePedestrianIntro a = this;
            TaskManager.StartRoutine(a.Crashers_StoryOverlay_OnStoryOverlayExit_1_Co(), "RacePedestrianIntro.Crashers_StoryOverlay_OnStoryOverlayExit_1");
        }

        private IEnumerator Crashers_StoryOverlay_OnStoryOverlayExit_1_Co()
        {
            StoryUI.OnStoryOverlayExit -= new System.Action(Crashers_StoryOverlay_OnStoryOverlayExit_1);
            // Restores normal speed and the gear-shift button; this step does not finish the tree,
            // the crash handler does.
            RaceState.DisableSlowMotion();
            RaceState.EnableButton("BTN_GearShift", UIingame);
            yield return new WaitForSeconds(0.5f);
            RaceState.LogFunnelEvent("nuf", "return_to_center.png");
        }

        /// <summary>
        /// Entry point of the chain, raised by RaceState once the in-race UI is ready.
        /// </summary>
        public void Crashers_RaceStateEntry_OnRaceStateTutorialIsReady(UI_Ingame obj)
        {
            RacePedestrianIntro a = this;
            TaskManager.StartRoutine(a.Crashers_RaceStateEntry_OnRaceStateTutorialIsReady_Co(obj), "RacePedestrianIntro.Crashers_RaceStateEntry_OnRaceStateTutorialIsReady");
        }

        private IEnumerator Crashers_RaceStateEntry_OnRaceStateTutorialIsReady_Co(UI_Ingame obj)
        {
            RaceState.OnRaceStateTutorialIsReady -= new System.Action<UI_Ingame>(Crashers_RaceStateEntry_OnRaceStateTutorialIsReady);
            YieldInstruction varr1;
            // The RaceState object's name is the key passed to SetTutorialRunning. A false result
            // finishes the tree at once and leaves the stack empty, so no overlay is loaded.
            string varr2 = ((UnityEngine.Object) RaceState).name;
            bool varr3 = RaceState.SetTutorialRunning(varr2);
            if (varr3)
            {
                jumpTargets.Push(0);
                RaceState.OnInteractableIsNext += new System.Action<InteractableData>(Crashers_TutorialEntry_OnInteractableIsNext);
            }
            else
            {
                RaceState.TreeFinished();
            }
            // Count is tested before Pop so an empty stack ends the loop instead of throwing. With
            // the single 0 pushed above, the body runs once: it stores the UI and waits for
            // Co_LoadStoryOverlay.
            while (jumpTargets.Count != 0 && jumpTargets.Pop() == 0)
            {
                UIingame = obj;
                varr1 = TaskManager.StartRoutine(RaceState.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                yield return varr1;
            }
        }

        /// <summary>
        /// Caches the loaded overlay for all later steps, then waits for the car-porn sequence to
        /// finish before the first mentor line.
        /// </summary>
        public void Crashers_TutorialStateEntry_OnStoryLoaded()
        {
            StoryOverlay a = RaceState.StoryOverlay;
            StoryUI = a;
            RaceState.OnCarPornFinished += new System.Action(Crashers_RaceStateEntry_OnCarPornFinished);
        }
        
        /// <summary>
        /// Attaches only the three entry handlers; every other handler is attached by the step
        /// before it. Call this after RaceState is set.
        /// </summary>
        public void RegisterEvents()
        {
            RaceState.OnCrash += new RaceStateEntry.CrashDelegate(Crashers_RaceStateEntry_OnCrash);
            RaceState.OnRaceStateTutorialIsReady += new System.Action<UI_Ingame>(Crashers_RaceStateEntry_OnRaceStateTutorialIsReady);
            RaceState.OnStoryLoaded += new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }
        
        /// <summary>
        /// Removes the three entry handlers only; handlers attached partway through the chain are
        /// not removed here.
        /// </summary>
        public void UnregisterEvents()
        {
            RaceState.OnCrash -= new RaceStateEntry.CrashDelegate(Crashers_RaceStateEntry_OnCrash);
            RaceState.OnRaceStateTutorialIsReady -= new System.Action<UI_Ingame>(Crashers_RaceStateEntry_OnRaceStateTutorialIsReady);
            RaceState.OnStoryLoaded -= new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }
        
        public RacePedestrianIntro()
        {
            this.jumpTargets = new Stack<int>();
        }
    }
}
