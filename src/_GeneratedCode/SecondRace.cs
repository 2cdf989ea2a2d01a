/*
 * Drives the second-race tutorial by reacting to events raised by a Crashers.RaceStateEntry, so
 * SubscribeEvents must run before anything else happens. When the tutorial is ready, a
 * hand-written IEnumerator state machine asks SetTutorialRunning for permission and starts the
 * story overlay load, or calls TreeFinished at once if permission is refused. Once the story has
 * loaded, the overlay is cached, a funnel event is logged and the crash event is watched a single
 * time to settle how the race ends.
 */
using GameSparks.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Facebook.Unity;
using GameSparks.RT;
using System.Security.Cryptography;
using Crashers;
using Selrania;
namespace Raltebex.Generated
{
    public class SecondRace : Raltebex.CILRuntimeBase
    {
        [System.Runtime.CompilerServices.SpecialName]
        public System.Collections.Generic.Stack<int> callStack = new System.Collections.Generic.Stack<int> ();
        public Crashers.RaceStateEntry RaceStateEntry;
        public Crashers.StoryOverlay StoryOverlay;
        Crashers.GearShiftTiming GearShiftTiming;
        bool PlayerShifted;
        public void Crashers_RaceStateEntry_OnRaceStateTutorialIsReady (Crashers.UI_Ingame obj)
        {
            SecondRace fsm_this = this;

            // Runs the tutorial start as a routine labelled with this class and handler name, so
            // the event handler itself returns immediately.
            Foundation.TaskManager.StartRoutine (
            fsm_this.Crashers_RaceStateEntry_OnRaceStateTutorialIsReady_Co( ), "SecondRace.Crashers_RaceStateEntry_OnRaceStateTutorialIsReady"	);
            return;
        }
        public void Crashers_RaceStateEntry_OnCrash (bool playerIsWinner, float playerIF, float enemyIF, string raceId)
        {
            // Unsubscribes first so each subscription made in the story-loaded handler handles one
            // crash only.
            RaceStateEntry.OnCrash -= Crashers_RaceStateEntry_OnCrash;
            // A win only logs the end-screen funnel step; TreeFinished is called here only when
            // the player lost.
            if (playerIsWinner)
            {
                RaceStateEntry.LogFunnelEvent( "nuf", "2nd_race_end_screen.png" );
            }

            else
            {
                RaceStateEntry.TreeFinished();
            }

            return;
        }
        public void Crashers_TutorialStateEntry_OnStoryLoaded ()
        {
            Crashers.StoryOverlay storyFetch = RaceStateEntry.StoryOverlay;;
            StoryOverlay = storyFetch;
            RaceStateEntry.LogFunnelEvent( "nuf", "2nd_race_load.png" );
            // The crash handler is attached only after the story overlay has loaded, so crashes
            // before that point are not seen by this tutorial.
            RaceStateEntry.OnCrash += Crashers_RaceStateEntry_OnCrash;
            return;
        }
        public void SubscribeEvents ()
        {
            RaceStateEntry.OnRaceStateTutorialIsReady += Crashers_RaceStateEntry_OnRaceStateTutorialIsReady;
            RaceStateEntry.OnStoryLoaded += Crashers_TutorialStateEntry_OnStoryLoaded;
        }
        public void UnsubscribeEvents ()
        {
            RaceStateEntry.OnRaceStateTutorialIsReady -= Crashers_RaceStateEntry_OnRaceStateTutorialIsReady;
            RaceStateEntry.OnStoryLoaded -= Crashers_TutorialStateEntry_OnStoryLoaded;
        }
        System.Collections.IEnumerator Crashers_RaceStateEntry_OnRaceStateTutorialIsReady_Co (  )
        {
            // The state machine starts in state 0 and keeps a back reference to this instance to
            // reach RaceStateEntry.
            return new Crashers_RaceStateEntry_OnRaceStateTutorialIsReady_Co_c__Iterator0K( ){ owner = this };
        }
        private sealed class Crashers_RaceStateEntry_OnRaceStateTutorialIsReady_Co_c__Iterator0K : System.Collections.IEnumerator
        {
            internal int state;
            internal object current;
            internal Raltebex.Generated.SecondRace owner;
            internal string entryName;
            internal bool isRunning;
            internal YieldInstruction local;
            public Crashers_RaceStateEntry_OnRaceStateTutorialIsReady_Co_c__Iterator0K (){}
            public void Reset ()
            {
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return current;
                }
            }

            public bool MoveNext ()
            {
                // State 0 is the first call and state 1 the resume after the overlay load was
                // yielded; any other value ends enumeration.
                switch (state)
                {
                    default:
                    {
                        return false;
                    }

                    case 0:
                    {
                        entryName = owner.RaceStateEntry.name;
                        // On false, the break below falls through to TreeFinished after the
                        // switch, so a refused tutorial still closes its tree.
                        isRunning = owner.RaceStateEntry.SetTutorialRunning(entryName);
                        if (isRunning)
                        {
                            // Yields the instruction returned by StartRoutine so this state
                            // machine resumes in state 1 after the overlay loading routine.
                            local = Foundation.TaskManager.StartRoutine(owner.RaceStateEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                            current = local;
                            state = 1;
                            return true;
                        }

                        break;
                    }

                    case 1:
                    {
                        // After the load, enumeration ends without TreeFinished; the rest of the
                        // tutorial runs in the handlers wired by SubscribeEvents.
                        return false;
                    }
                }

                owner.RaceStateEntry.TreeFinished();
                return false;
            }
        }
    }
}
