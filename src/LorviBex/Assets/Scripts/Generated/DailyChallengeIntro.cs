/*
 * Runs the daily challenge intro on the zone map: one mentor line, then a highlighted quest button
 * that the player must tap. Three entry events feed it. The zone map ready event only stores the
 * map screen. The zone select ready event claims the tutorial and loads the story overlay. The
 * story-loaded event locks both screens and disables the top bar. The continue and click handlers
 * then detach themselves in turn, and the quest tap records the intro as done and finishes the
 * tree.
 */
using Foundation;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Crashers;
using Happy.UI;
using UnityEngine.UI;
using Selrania;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;

namespace Raltebex.Generated {

	// TREE
    public class DailyChallengeIntro : CILRuntimeBase
    {
        public Stack<int> StateStack = new Stack<int>();
        
        
        //VARIABLES
        public Crashers.ZoneMapOverviewStateEntry ZoneMapEntry;
        /// <summary>
        /// Set only by the zone map ready handler. The story-loaded step locks this screen and the
        /// quest button is looked up on it, so that event must fire before the overlay loads.
        /// </summary>
        UI_ZoneMap ZoneMapUI;
        /// <summary>
        /// Zone select screen, stored in the coroutine only once the tutorial has been claimed.
        /// </summary>
        UI_ZoneMap_ZoneSelect ZoneSelectUI;
        StoryOverlay StoryUI;
        CanvasGroupData ZoneMapCanvas;
        public CanvasGroupData ZoneSelectCanvas;
        /// <summary>
        /// Active top bar, read in the story-loaded step just before the top bar is disabled.
        /// </summary>
        public UI_Topbar TopBarUI;
        public CanvasGroupData TopBarCanvas;
        public HappyButton HappyQuestBtn;
        
        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady(Crashers.UI_ZoneMap obj)
        {
            // Unsubscribes at once so only the first ready event sets ZoneMapUI. This handler
            // neither claims the tutorial nor starts a coroutine.
            ZoneMapEntry.OnZoneMapTutorialIsReady -= new System.Action<Crashers.UI_ZoneMap>(Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            ZoneMapUI = obj;
        }
        
        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady(Crashers.UI_ZoneMap_ZoneSelect obj)
        {
            TaskManager.StartRoutine(Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(obj), "DailyChallengeIntro.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady");
        }

        /// <summary>
        /// Hides the dialogue, then enables, unlocks and highlights Quest_BTN and shows its arrow.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked() { StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked); 
            ZoneMapEntry.LogFunnelEvent("nuf", "vh_daily_quest.png");
            StoryUI.HideStoryOverlay();
            HappyButton _cf627dd9aa094d6c9f64d6109eedf92d = ZoneMapEntry.GetButtonById("Quest_BTN", ZoneMapUI);
            HappyQuestBtn = _cf627dd9aa094d6c9f64d6109eedf92d;
            ZoneMapEntry.EnableButton("Quest_BTN", ZoneMapUI);
            CanvasGroupData _b1b29a2e14914f79963b541576d2c0f7 = ZoneMapEntry.UnlockScreenElement("Quest_BTN", ZoneMapUI);
            ZoneMapEntry.HighlightScreenElement("Quest_BTN", ZoneMapUI);
            ZoneMapEntry.SetScreenElementAlpha("HighlightArrow_QUEST", ZoneMapUI, 1f);
            
            // The click handler is attached only when the stored quest button is valid.
            bool e53c44aef7f24067abcceea532f4c235 = Utils.IsObjectValid(HappyQuestBtn);
            
            if (e53c44aef7f24067abcceea532f4c235)
            {
                HappyQuestBtn.OnButtonClicked += new System.Action(Happy_UI_HappyButton_OnButtonClicked);
                return;
            }
        }
        
        /// <summary>
        /// Quest tap: hides the arrow and records the intro as done only now, after the player
        /// acts. It then removes the highlight and ends the tree.
        /// </summary>
        public void Happy_UI_HappyButton_OnButtonClicked() { HappyQuestBtn.OnButtonClicked -= new System.Action(Happy_UI_HappyButton_OnButtonClicked); 
            ZoneMapEntry.LogFunnelEvent("nuf", "tap_daily_quest.png");
            ZoneMapEntry.SetScreenElementAlpha("HighlightArrow_QUEST", ZoneMapUI, 0f);
            ZoneMapEntry.SetPersistentUnlock(UnlockId.DailyChallengeIntroDone, UnlockState.UnlockedNew);
            ZoneMapEntry.UnHighlightScreenElement("Quest_BTN", ZoneMapUI);
            ZoneMapEntry.TreeFinished();
        }


		
		public void Crashers_TutorialStateEntry_OnStoryLoaded() 
		{
				StoryOverlay _06d032fca4cf47d4bef2e81b8bdfab6b = ZoneMapEntry.StoryOverlay;
				StoryUI = _06d032fca4cf47d4bef2e81b8bdfab6b;
				// Both the map and the zone select screen are locked; ZoneMapCanvas and
				// ZoneSelectCanvas hold the results.
				CanvasGroupData _9ca85f011dd146858c1b494418762456 = ZoneMapEntry.LockScreen(ZoneMapUI);
				ZoneMapCanvas = _9ca85f011dd146858c1b494418762456;
				CanvasGroupData _db94874d54124ddfae192ce205b43c8b = ZoneMapEntry.LockScreen(ZoneSelectUI);
				ZoneSelectCanvas = _db94874d54124ddfae192ce205b43c8b;
				UI_Topbar _1a1bffbc7b6f460eab1aaed3606747ab = ZoneMapEntry.ActiveTopbarUI;
				TopBarUI = _1a1bffbc7b6f460eab1aaed3606747ab;
				ZoneMapEntry.DisableTopBar();
				StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "DailyChallenge_1_Mentor");
				// The single continue handler leads straight to the quest button step.
				StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked);
		}
		
		



        private IEnumerator Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(Crashers.UI_ZoneMap_ZoneSelect obj)
        {
            // Unsubscribing first means the select-ready event claims the tutorial at most once.
            ZoneMapEntry.OnZoneMapSelectStateIsReady -= new System.Action<Crashers.UI_ZoneMap_ZoneSelect>(Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
            string _ef1b7eb08bf345c6baa3d6ec7dc4ce31 = ZoneMapEntry.name;
            bool _8c389dfb09cf40dd9bfe10f72a48dc87 = ZoneMapEntry.SetTutorialRunning(_ef1b7eb08bf345c6baa3d6ec7dc4ce31);
            
            // A false result from SetTutorialRunning ends the tree without storing the select
            // screen or loading the overlay.
            if (_8c389dfb09cf40dd9bfe10f72a48dc87)
            {
                ZoneSelectUI = obj;
                yield return TaskManager.StartRoutine(ZoneMapEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                yield break;
            }
            
            ZoneMapEntry.TreeFinished();
            yield break;
        }

        /// <summary>
        /// All three events must be subscribed before the entry raises them; UnregisterEvents
        /// removes the same three delegates.
        /// </summary>
        public void RegisterEvents() { ZoneMapEntry.OnZoneMapTutorialIsReady += new System.Action<Crashers.UI_ZoneMap>(Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
			ZoneMapEntry.OnZoneMapSelectStateIsReady += new System.Action<Crashers.UI_ZoneMap_ZoneSelect>(Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
			ZoneMapEntry.OnStoryLoaded += new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded); }
		public void UnregisterEvents() { ZoneMapEntry.OnZoneMapTutorialIsReady -= new System.Action<Crashers.UI_ZoneMap>(Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
			ZoneMapEntry.OnZoneMapSelectStateIsReady -= new System.Action<Crashers.UI_ZoneMap_ZoneSelect>(Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
			ZoneMapEntry.OnStoryLoaded -= new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded); }
		


        
        
        
    }

}
