/*
 * Logs a funnel event when the player wins a crash in one of the main Light races. SubscribeEvents
 * hooks OnCrash. On each win, crash unlocks are handled for the race first. A chain of exact
 * string comparisons then picks the event image name. Losses do nothing.
 */
using System.Collections;

namespace Raltebex.Generated {
    public class RaceCounter : CILRuntimeBase {
        [System.Runtime.CompilerServices.SpecialName]
        public System.Collections.Generic.Stack<int> ExecutionStack;
        public Crashers.RaceStateEntry RaceEntry;

        public void Crashers_RaceStateEntry_OnCrash(bool playerIsWinner, float playerIF, float enemyIF, string raceId) {
            if (playerIsWinner) {
                // Unlocks are handled for every winning race id, including ids the chain below
                // does not match.
                this.RaceEntry.HandleCrashUnlocks(raceId);
                // Each race number maps to the next number in the image name, so Light_Main2 gives
                // 3rd_race_end.png. From Light_Main6 onward the names switch to the event_N_end
                // form, so Light_Main6 gives event_7_end.png.
                bool firstIsSecond = StringFunctions.CompareStrings(raceId, "Light_Main2", StringCompareMode.Equal);
                if (firstIsSecond) {
                    this.RaceEntry.LogFunnelEvent("nuf", "3rd_race_end.png");
                } else {
                    bool firstIsSecond2 = StringFunctions.CompareStrings(raceId, "Light_Main3", StringCompareMode.Equal);
                    if (firstIsSecond2) {
                        this.RaceEntry.LogFunnelEvent("nuf", "4th_race_end.png");
                    } else {
                        bool firstIsSecond3 = StringFunctions.CompareStrings(raceId, "Light_Main4", StringCompareMode.Equal);
                        // Example: raceId "Light_Main4" fails the Light_Main2 and Light_Main3
                        // comparisons and matches here. It logs 5th_race_end.png, and no later
                        // comparison runs.
                        if (firstIsSecond3) {
                            this.RaceEntry.LogFunnelEvent("nuf", "5th_race_end.png");
                        } else {
                            bool firstIsSecond4 = StringFunctions.CompareStrings(raceId, "Light_Main5", StringCompareMode.Equal);
                            if (firstIsSecond4) {
                                this.RaceEntry.LogFunnelEvent("nuf", "6th_race_end.png");
                            } else {
                                bool firstIsSecond5 = StringFunctions.CompareStrings(raceId, "Light_Main6", StringCompareMode.Equal);
                                if (firstIsSecond5) {
                                    // Light_Main6 logs event_7_end.png, keeping the number offset
                                    // by one.
                                    this.RaceEntry.LogFunnelEvent("nuf", "event_7_end.png");
                                } else {
                                    bool firstIsSecond6 = StringFunctions.CompareStrings(raceId, "Light_Main7", StringCompareMode.Equal);
                                    if (firstIsSecond6) {
                                        this.RaceEntry.LogFunnelEvent("nuf", "event_8_end.png");
                                    } else {
                                        bool firstIsSecond7 = StringFunctions.CompareStrings(raceId, "Light_Main8", StringCompareMode.Equal);
                                        if (firstIsSecond7) {
                                            this.RaceEntry.LogFunnelEvent("nuf", "event_9_end.png");
                                        } else {
                                            bool firstIsSecond8 = StringFunctions.CompareStrings(raceId, "Light_Main9", StringCompareMode.Equal);
                                            if (firstIsSecond8) {
                                                this.RaceEntry.LogFunnelEvent("nuf", "event_10_end.png");
                                            } else {
                                                // This is the last case. Any id outside Light_Main2
                                                // to Light_Main10, such as Light_Main1 or
                                                // Light_Main11, falls through without a funnel
                                                // event.
                                                bool firstIsSecond9 = StringFunctions.CompareStrings(raceId, "Light_Main10", StringCompareMode.Equal);
                                                if (firstIsSecond9) {
                                                    this.RaceEntry.LogFunnelEvent("nuf", "event_11_end.png");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public void SubscribeEvents() {
            // Pair this with UnsubscribeEvents, which removes the same handler. Subscribing twice
            // would run the unlocks and logging twice for each win.
            this.RaceEntry.OnCrash += new Crashers.RaceStateEntry.CrashDelegate(this.Crashers_RaceStateEntry_OnCrash);
        }

        public void UnsubscribeEvents() {
            this.RaceEntry.OnCrash -= new Crashers.RaceStateEntry.CrashDelegate(this.Crashers_RaceStateEntry_OnCrash);
        }

        public RaceCounter() {
            this.ExecutionStack = new System.Collections.Generic.Stack<int>();
        }
    }
}
