/*
 * Weight class selection screen that plays a slide-in sound when shown. It publishes state-change
 * messages to return to the previous game state or move on to the car dealer hideout state.
 */
using Happy.Messages;
using UnityEngine;
using Zenject;

namespace Crashers
{
	public class UI_WeightclassSelection : UIScreen
	{
		[Inject] IHappyMessengerHub MessengerHub;
		[Inject] UserAccount UserAccount;
		[Inject] GameSparksUtil GameSparksUtil;
		[Inject] IPopupSystem PopupSystem;
		[Inject] IAudioController AudioController;

		public CarConfig UserCar
		{
			get { return UserAccount.CurrentCar; }
		}

		public override void Show()
		{
			AudioController.Play(AudioItems.UI_Slide_In, null, 1f, 0f, 0f);
			base.Show ();
		}

		[FractionFunction]
		public void BackToHideOut()
		{
			// LoadingScreenId.None asks for the return without a loading screen.
			MessengerHub.Publish(new GotoLastGSMState(this, LoadingScreenId.None));
		}

		[FractionFunction]
		public void ContinueToCarDealer()
		{
			MessengerHub.Publish(new GotoGSMState<GameStates.Menu.HideoutStateId>(this, GameStates.Menu.HideoutStateId.CarDealer, true, false));
		}
	}
}
