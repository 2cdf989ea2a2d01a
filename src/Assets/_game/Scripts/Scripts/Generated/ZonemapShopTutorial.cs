/*
 * Runs a shop tutorial step on the zone map, driven by events raised by ZonemapEntry. Subscribe
 * hooks three events. The map-ready handler keeps the map UI and top bar. The select-ready handler
 * starts a routine that asks to run the tutorial and loads the story overlay. The story-loaded
 * handler locks both screens and shows the mentor dialogue. Continuing that dialogue highlights
 * the GoldShop_BTN top-bar button and waits for its click, which removes the locks and highlight
 * and reports the tree as finished.
 */
namespace Raltebex.Generated
{
    public class ZonemapShopTutorial : CILRuntimeBase
    {
        public System.Collections.Generic.Stack<int> StateStack;
        public Crashers.ZoneMapOverviewStateEntry ZonemapEntry;
        private Crashers.UI_ZoneMap ZoneMapUI;
        private Crashers.StoryOverlay StoryUI;
        public Crashers.CanvasGroupData CanvasGroup;
        private Crashers.UI_ZoneMap_ZoneSelect ZoneSelectUI;
        public Crashers.CanvasGroupData ZoneSelectCanvas;
        public Crashers.UI_Topbar TopbarUI;
        public Happy.UI.HappyButton CreditsButton;
        public Crashers.CanvasGroupData HealthButtonCanvas;
        public Crashers.CanvasGroupData BackButtonCanvas;
        public Crashers.CanvasGroupData GoldShopCanvas;
        public Crashers.CanvasGroupData CreditsShopCanvas;
        /// <summary>
        /// Runs once: it unhooks itself, then keeps the map UI that OnStoryLoaded later passes to
        /// LockScreen, so this event needs to fire before the story loads.
        /// </summary>
        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady(Crashers.UI_ZoneMap obj)
        {
            // Removing a freshly built delegate works because delegates compare equal by target
            // and method.
            ZonemapEntry.OnZoneMapTutorialIsReady -= new System.Action<Crashers.UI_ZoneMap>(Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            ZoneMapUI = obj;
            TopbarUI = ZonemapEntry.ActiveTopbarUI;
        }
        /// <summary>
        /// Runs once: it moves the tutorial from the mentor dialogue to the shop-button prompt and
        /// arms the click handler.
        /// </summary>
        public void Crashers_StoryOverlay_OnContinuClicked()
        {
            StoryUI.OnContinuClicked -= new System.Action(Crashers_StoryOverlay_OnContinuClicked);
            // Shows the gold highlight arrow; the click handler sets the same element back to
            // alpha 0.
            ZonemapEntry.SetScreenElementAlpha("HighlightArrow_GOLD", TopbarUI, 1f);
            Happy.UI.HappyButton goldShopButton = ZonemapEntry.GetButtonById("GoldShop_BTN", TopbarUI);
            // CreditsButton holds the GoldShop_BTN button, and the click handler unhooks from this
            // same field, so it must keep this value until the click.
            CreditsButton = goldShopButton;
            StoryUI.ShowFloatingCTA("SHOP_1_CTA", new UnityEngine.Vector2(-300f, 600f), new UnityEngine.Vector2(0f, 0f));
            // Only the third flag is true here, while OnStoryLoaded set all five to false.
            ZonemapEntry.SetTopBarState(false, false, true, false, false);
            CreditsButton.OnButtonClicked += new System.Action(Happy_UI_HappyButton_OnButtonClicked);
        }
        /// <summary>
        /// Hands the work to a routine so it can wait for the story overlay to load before going
        /// on.
        /// </summary>
        public void Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady(Crashers.UI_ZoneMap_ZoneSelect obj)
        {
            ZonemapShopTutorial self = this;
            Foundation.TaskManager.StartRoutine((System.Collections.IEnumerator)self.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(obj), "ZonemapShopTutorial.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady");
        }
        /// <summary>
        /// Ends the tutorial. It undoes the highlight, the top-bar override, the overlay and both
        /// screen locks, then calls TreeFinished.
        /// </summary>
        public void Happy_UI_HappyButton_OnButtonClicked()
        {
            CreditsButton.OnButtonClicked -= new System.Action(Happy_UI_HappyButton_OnButtonClicked);
            ZonemapEntry.SetScreenElementAlpha("HighlightArrow_GOLD", TopbarUI, 0f);
            Crashers.TutorialEntry.ClearTopBarOverride();
            StoryUI.HideStoryOverlay();
            // Passes back the canvas data that LockScreen returned, which undoes each lock.
            ZonemapEntry.ResetCanvasElement(CanvasGroup);
            ZonemapEntry.ResetCanvasElement(ZoneSelectCanvas);
            ZonemapEntry.TreeFinished();
        }
        public void Crashers_TutorialStateEntry_OnStoryLoaded()
        {
            // Reads ZoneMapUI and ZoneSelectUI, which the two ready handlers set.
            Crashers.StoryOverlay overlay = ZonemapEntry.StoryOverlay;
            StoryUI = overlay;
            // The returned canvas data is kept in fields so the click handler can reset each lock
            // later.
            Crashers.CanvasGroupData mapCanvas = ZonemapEntry.LockScreen(ZoneMapUI);
            CanvasGroup = mapCanvas;
            Crashers.CanvasGroupData selectCanvas = ZonemapEntry.LockScreen(ZoneSelectUI);
            ZoneSelectCanvas = selectCanvas;
            ZonemapEntry.SetTopBarState(false, false, false, false, false);
            StoryUI.ShowCharacterLeft("Char_Cleaver", "Cleaver_Driver", "SHOP_1_MENTOR");
            StoryUI.OnContinuClicked += new System.Action(Crashers_StoryOverlay_OnContinuClicked);
        }
        /// <summary>
        /// ZonemapEntry must be assigned before this runs.
        /// </summary>
        public void Subscribe()
        {
            ZonemapEntry.OnZoneMapTutorialIsReady += new System.Action<Crashers.UI_ZoneMap>(Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            ZonemapEntry.OnZoneMapSelectStateIsReady += new System.Action<Crashers.UI_ZoneMap_ZoneSelect>(Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
            ZonemapEntry.OnStoryLoaded += new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }
        public void Unsubscribe()
        {
            ZonemapEntry.OnZoneMapTutorialIsReady -= new System.Action<Crashers.UI_ZoneMap>(Crashers_ZoneMapOverviewStateEntry_OnZoneMapTutorialIsReady);
            ZonemapEntry.OnZoneMapSelectStateIsReady -= new System.Action<Crashers.UI_ZoneMap_ZoneSelect>(Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
            ZonemapEntry.OnStoryLoaded -= new System.Action(Crashers_TutorialStateEntry_OnStoryLoaded);
        }
        /// <summary>
        /// Packs this instance and the select UI into SelectStateRoutine, whose MoveNext holds the
        /// steps.
        /// </summary>
        private System.Collections.IEnumerator Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady_Co(Crashers.UI_ZoneMap_ZoneSelect obj)
        {
            SelectStateRoutine routine = new SelectStateRoutine();
            routine.owner = this;
            routine.obj = obj;
            return routine;
        }
        public ZonemapShopTutorial()
        {
            StateStack = new System.Collections.Generic.Stack<int>();
        }
        private sealed class SelectStateRoutine : System.Collections.IEnumerator
        {
            public SelectStateRoutine()
            {
            }
            internal int state;
            internal System.Object current;
            internal Raltebex.Generated.ZonemapShopTutorial owner;
            internal Crashers.UI_ZoneMap_ZoneSelect obj;
            internal System.String entryName;
            internal System.Boolean isRunning;
            internal Crashers.UI_Topbar topbar;
            internal UnityEngine.YieldInstruction loadOverlay;
            public void Reset()
            {
            }
            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return this.current;
                }
            }
            /// <summary>
            /// State 0 does the setup and either yields the overlay load or falls through to
            /// TreeFinished. State 1 and any other state end the routine.
            /// </summary>
            public System.Boolean MoveNext()
            {
                switch (this.state)
                {
                    default:
                    {
                        return false;
                    }
                    case 0:
                    {
                        this.owner.ZonemapEntry.OnZoneMapSelectStateIsReady -= new System.Action<Crashers.UI_ZoneMap_ZoneSelect>(this.owner.Crashers_ZoneMapOverviewStateEntry_OnZoneMapSelectStateIsReady);
                        this.entryName = ((UnityEngine.Object)this.owner.ZonemapEntry).name;
                        // SetTutorialRunning, given the entry object's name, decides whether the
                        // tutorial goes ahead. On false the switch breaks, and TreeFinished ends
                        // the tree without showing anything.
                        this.isRunning = this.owner.ZonemapEntry.SetTutorialRunning(this.entryName);
                        if (this.isRunning)
                        {
                            this.owner.ZoneSelectUI = this.obj;
                            this.topbar = this.owner.ZonemapEntry.ActiveTopbarUI;
                            this.owner.TopbarUI = this.topbar;
                            this.loadOverlay = Foundation.TaskManager.StartRoutine(this.owner.ZonemapEntry.Co_LoadStoryOverlay(), "Crashers.TutorialStateEntry.Co_LoadStoryOverlay");
                            // Yielding the overlay-load instruction makes the runner resume once
                            // it completes. The runner then enters state 1, which returns false.
                            this.current = (System.Object)(this.loadOverlay);
                            this.state = 1;
                            return true;
                        }
                        break;
                    }
                    case 1:
                    {
                        return false;
                    }
                }
                this.owner.ZonemapEntry.TreeFinished();
                return false;
            }
        }
    }
}
