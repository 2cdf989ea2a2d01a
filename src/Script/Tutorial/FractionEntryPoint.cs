/*
 * Forwards every screen-readiness event raised by TutorialEntry to its HandleTutorialLoading
 * method, passing the event's own name as a string along with the string payload it carried. This
 * lets a single loader method receive every ready signal and tell them apart. RegisterEvents
 * attaches twelve handlers and UnregisterEvents detaches the same twelve. The hideout event has
 * two subscribers: one forwards the event like the others, and the other records the payload and
 * switches pedestrians on or off from an unlock state. Race readiness is the only event that is
 * filtered before being forwarded.
 */
using UnityEngine;
using Foundation;

namespace Raltebex.Generated {
	public class FractionEntryPoint : CILRuntimeBase {
		
		/// <summary>
		/// Every subscribed event comes from this object, and every forwarded call goes to it. It
		/// must be assigned before RegisterEvents, because each handler dereferences it without a
		/// check.
		/// </summary>
		public Crashers.TutorialEntry TutorialEntry;
		private Crashers.UI_Hideout_Overview HideOutOverview;
		private Crashers.HideoutStateEntry HideoutEntry;
		private Crashers.CanvasGroupData CanvasGroup;
		/// <summary>
		/// Set to the payload of the latest hideout-ready event by the second hideout handler.
		/// Nothing else in this class reads it.
		/// </summary>
		private string ActiveLoaderId;
		
		
		/// <summary>
		/// Race readiness is the only filtered event. When IsAMainRace returns false, the event is
		/// dropped and HandleTutorialLoading is not called.
		/// </summary>
		public void Crashers_TutorialEntry_OnRaceStateIsReady(string obj) {
			
			bool a = TutorialEntry.IsAMainRace();
			
			if (a)
			{
				// The first argument names the event that fired, so HandleTutorialLoading can tell
				// the sources apart. The obj payload is passed through unchanged.
				TutorialEntry.HandleTutorialLoading("OnRaceStateIsReady", obj);
				
			}
		}
		
		public void Crashers_TutorialEntry_OnZoneMapOverviewStateIsReady(string obj) {
			
			TutorialEntry.HandleTutorialLoading("OnZoneMapOverviewStateIsReady", obj);
		}
		
		public void Crashers_TutorialEntry_OnResultStateIsReady(string obj) {
			
			TutorialEntry.HandleTutorialLoading("OnResultStateIsReady", obj);
		}
		
		public void Crashers_TutorialEntry_OnHideoutStateIsReady(string obj) {
			
			TutorialEntry.HandleTutorialLoading("OnHideoutStateIsReady", obj);
		}
		
		public void Crashers_TutorialEntry_OnDarkWebStateIsReady(string obj) {
			
			TutorialEntry.HandleTutorialLoading("OnDarkWebStateIsReady", obj);
		}
		
		public void Crashers_TutorialEntry_OnShopStateIsReady(string obj) {
			
			TutorialEntry.HandleTutorialLoading("OnShopStateIsReady", obj);
		}
		
		public void Crashers_TutorialEntry_OnUpgradeStateIsReady(string obj) {
			
			TutorialEntry.HandleTutorialLoading("OnUpgradeStateIsReady", obj);
		}
		
		public void Crashers_TutorialEntry_OnCarDealerStateIsReady(string obj) {
			
			TutorialEntry.HandleTutorialLoading("OnCarDealerStateIsReady", obj);
		}
		
		public void Crashers_TutorialEntry_OnDailyBonusIsReady(string obj) {
			
			TutorialEntry.HandleTutorialLoading("OnDailyBonusIsReady", obj);
		}
		
		public void Crashers_TutorialEntry_OnGarageStateIsReady(string obj) {
			
			TutorialEntry.HandleTutorialLoading("OnGarageStateIsReady", obj);
		}
		
		public void Crashers_TutorialEntry_OnArenaStateIsReady(string obj) {
			
			TutorialEntry.HandleTutorialLoading("OnArenaStateIsReady", obj);
		}
		
		/// <summary>
		/// This is the second subscriber to OnHideoutStateIsReady. A C# event invokes its handlers
		/// in subscription order, so this runs after the forwarding handler above has already
		/// called HandleTutorialLoading.
		/// </summary>
		public void Crashers_TutorialEntry_OnHideoutStateIsReady_1(string obj) {
			
			ActiveLoaderId = obj;
			// Pedestrians follow the PedestriansUnlocked state every time the hideout becomes
			// ready. A locked state actively turns them off rather than keeping the previous
			// setting.
			bool a = TutorialEntry.IsUnlocked(Crashers.UnlockId.PedestriansUnlocked);
			
			if (a)
			{
				TutorialEntry.EnablePedestrians();
				
			}
			else
			{
				TutorialEntry.DisablePedestrians();
				
			}
		}
		
		/// <summary>
		/// Calling this twice attaches every handler twice, and each event is then forwarded twice.
		/// Pair each call with exactly one UnregisterEvents.
		/// </summary>
		public void RegisterEvents() {
			
			TutorialEntry.OnRaceStateIsReady += new System.Action<string>( this.Crashers_TutorialEntry_OnRaceStateIsReady);
			TutorialEntry.OnZoneMapOverviewStateIsReady += new System.Action<string>( this.Crashers_TutorialEntry_OnZoneMapOverviewStateIsReady);
			TutorialEntry.OnResultStateIsReady += new System.Action<string>( this.Crashers_TutorialEntry_OnResultStateIsReady);
			TutorialEntry.OnHideoutStateIsReady += new System.Action<string>( this.Crashers_TutorialEntry_OnHideoutStateIsReady);
			TutorialEntry.OnDarkWebStateIsReady += new System.Action<string>( this.Crashers_TutorialEntry_OnDarkWebStateIsReady);
			TutorialEntry.OnShopStateIsReady += new System.Action<string>( this.Crashers_TutorialEntry_OnShopStateIsReady);
			TutorialEntry.OnUpgradeStateIsReady += new System.Action<string>( this.Crashers_TutorialEntry_OnUpgradeStateIsReady);
			TutorialEntry.OnCarDealerStateIsReady += new System.Action<string>( this.Crashers_TutorialEntry_OnCarDealerStateIsReady);
			TutorialEntry.OnDailyBonusIsReady += new System.Action<string>( this.Crashers_TutorialEntry_OnDailyBonusIsReady);
			TutorialEntry.OnGarageStateIsReady += new System.Action<string>( this.Crashers_TutorialEntry_OnGarageStateIsReady);
			TutorialEntry.OnArenaStateIsReady += new System.Action<string>( this.Crashers_TutorialEntry_OnArenaStateIsReady);
			TutorialEntry.OnHideoutStateIsReady += new System.Action<string>( this.Crashers_TutorialEntry_OnHideoutStateIsReady_1);
		}
		
		/// <summary>
		/// Removal works with new delegate instances because delegates compare equal by target and
		/// method. This list mirrors RegisterEvents one for one, so no handler stays attached.
		/// </summary>
		public void UnregisterEvents() {
			
			TutorialEntry.OnRaceStateIsReady -= new System.Action<string>( this.Crashers_TutorialEntry_OnRaceStateIsReady);
			TutorialEntry.OnZoneMapOverviewStateIsReady -= new System.Action<string>( this.Crashers_TutorialEntry_OnZoneMapOverviewStateIsReady);
			TutorialEntry.OnResultStateIsReady -= new System.Action<string>( this.Crashers_TutorialEntry_OnResultStateIsReady);
			TutorialEntry.OnHideoutStateIsReady -= new System.Action<string>( this.Crashers_TutorialEntry_OnHideoutStateIsReady);
			TutorialEntry.OnDarkWebStateIsReady -= new System.Action<string>( this.Crashers_TutorialEntry_OnDarkWebStateIsReady);
			TutorialEntry.OnShopStateIsReady -= new System.Action<string>( this.Crashers_TutorialEntry_OnShopStateIsReady);
			TutorialEntry.OnUpgradeStateIsReady -= new System.Action<string>( this.Crashers_TutorialEntry_OnUpgradeStateIsReady);
			TutorialEntry.OnCarDealerStateIsReady -= new System.Action<string>( this.Crashers_TutorialEntry_OnCarDealerStateIsReady);
			TutorialEntry.OnDailyBonusIsReady -= new System.Action<string>( this.Crashers_TutorialEntry_OnDailyBonusIsReady);
			TutorialEntry.OnGarageStateIsReady -= new System.Action<string>( this.Crashers_TutorialEntry_OnGarageStateIsReady);
			TutorialEntry.OnArenaStateIsReady -= new System.Action<string>( this.Crashers_TutorialEntry_OnArenaStateIsReady);
			TutorialEntry.OnHideoutStateIsReady -= new System.Action<string>( this.Crashers_TutorialEntry_OnHideoutStateIsReady_1);
		}
		
	}
}
