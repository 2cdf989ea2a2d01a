/*
 * Lets the player pick which owned car of the currently selected weight class to race with, and
 * gives routes back to zone select or on to the car dealer. The Garage property rebuilds a slot
 * list from UserAccount on every read. SelectCar and SelectCarAndShowHealthPopup lock input, send
 * a SelectCarMsg through GameSparksUtil and wait for its Success or Failure reply. Both replies
 * re-enable input, and only a Success raises OnGarageChanged so that listeners re-read Garage.
 */
using Crashers.GameStates;
using Crashers.GameStates.Menu;
using Foundation;
using Happy.Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Crashers
{
	public class UI_ZoneMap_CarSelect : UIScreen
	{
		#region FIELDS

		[Inject] IHappyMessengerHub MessengerHub;
		[Inject] IGameStateMachine<GameStateId> GSM;
		[Inject] IBalanceDataProvider BalanceDataProvider;
		[Inject] UserAccount UserAccount;
		[Inject] GameSparksUtil GameSparksUtil;
		[Inject] ZoneMap ZoneMap;
		[Inject] IPopupSystem PopupSystem;
		[Inject] IAudioController AudioController;

		#endregion


		#region PROPERTIES

		public event Action OnGarageChanged = () => { };
		/// <summary>
		/// Uses the selected race's RaceCost and falls back to 0 when ZoneMap has no selected race.
		/// </summary>
		public int RequiredCarHealth { get { return ZoneMap.SelectedRaceData == null ? 0 : ZoneMap.SelectedRaceData.RaceCost; } }
		public WeightClass SelectedWeightClass { get { return UserAccount.CurrentlySelectedWeightClass; } }
		public Garage Garage
		{
			get
			{
				// Each read builds a new Garage, for example 2 owned cars out of 5 total gives
				// Selected, Used, PurchasePossible and one NotUsed slot.
				Garage ret = new Garage();

				List<CarConfig> ownedCarsOfWeightClass = UserAccount.GetOwnedCarsOfWeightClass(SelectedWeightClass);
				CarConfig currentCar = UserAccount.GetCurrentCarOfWeightClass(SelectedWeightClass);

				foreach (CarConfig ownedCar in ownedCarsOfWeightClass)
				{
					// Only the owned car whose CarId matches the weight class's current car is
					// marked Selected.
					if (ownedCar.CarId == currentCar.CarId)
					{
						ret.GarageSlots.Add(new Garage.Slot { State = Garage.Slot.EState.Selected, Car = ownedCar });
					}
					else
					{
						ret.GarageSlots.Add(new Garage.Slot { State = Garage.Slot.EState.Used, Car = ownedCar });
					}
				}

				int allCarCount = GetTotalCarCount();

				// Compares the count of all CarBaseValues entries in the balance data with the
				// owned cars of this one weight class.
				if (allCarCount > ownedCarsOfWeightClass.Count) ret.GarageSlots.Add(new Garage.Slot { State = Garage.Slot.EState.PurchasePossible });

				while (ret.GarageSlots.Count < 4) ret.GarageSlots.Add(new Garage.Slot { State = Garage.Slot.EState.NotUsed });

				return ret;
			}
		}

		#endregion


		#region METHODS

		[FractionFunction]
		public Task ClosePopup()
		{
			return GSM.PopState();
		}
		[FractionFunction]
		public void GoToZoneSelect()
		{
			MessengerHub.Publish(new GotoLastGSMState(this, LoadingScreenId.None));
		}
		[FractionFunction]
		public void ShowPopup()
		{
			GSM.PushState(GameStateId.ZoneMapCarSelectPopup);
		}
		public void ShowCarHealthPopup()
		{
			PopupInfo popupInfo = PopupSystem.GetPredefinedPopupInfo("CarHealthPopup");
			PopupSystem.ShowPopup<GameStateId>(popupInfo, GameStateId.ZoneMapCarSelectPopup);
		}

		/// <summary>
		/// Runs once after injection so that listeners can build their first view of the garage.
		/// </summary>
		[PostInject]
		void SendGarageChangeEvent()
		{
			OnGarageChanged();
		}

		public override Task Hide()
		{
			AudioController.Play(AudioItems.UI_Window_Slide_Out);
			return base.Hide();
		}

		int GetTotalCarCount()
		{
			return BalanceDataProvider.CarBaseValues.Count;
		}

		void StartRace()
		{
			MessengerHub.Publish(new GotoGSMState<GameStateId>(this, GameStateId.Race));
		}
		public void SelectCar(string carId)
		{
			// Input stays locked until one of the two response callbacks calls AllowInput.
			LockInput();
			TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<SelectCarMsg, SelectCarMsg.Success, SelectCarMsg.Failure>(new SelectCarMsg(this, carId, UserAccount.GetCarConfig(carId).WeightClass), response => SelectCarSuccess(response), response => SelectCarFailure(response)));
		}
		public void SelectCarAndShowHealthPopup(string carId)
		{
			LockInput();
			TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<SelectCarMsg, SelectCarMsg.Success, SelectCarMsg.Failure>(new SelectCarMsg(this, carId, UserAccount.GetCarConfig(carId).WeightClass), response => SelectCarAndShowHealthPopupSuccess(response), response => SelectCarFailure(response)));
		}
		public void GoToCarDealer()
		{
			// These go into ZoneMapState's static fields, which outlive this screen.
			ZoneMapState.PreSelectedZoneId = ZoneMap.SelectedZone.ZoneId;
			ZoneMapState.PreSelectedRaceLocation = ZoneMap.SelectedRaceLocation;
			TaskManager.StartRoutine(Co_CrosslinkToCarDealer(SelectedWeightClass));
		}
		IEnumerator Co_CrosslinkToCarDealer(WeightClass neededWeightClass)
		{
			GotoGSMState<HideoutStateId> msg = new GotoGSMState<HideoutStateId>(this, HideoutStateId.CarDealer, true);
			MessengerHub.Publish(msg);
			// The pre-select message is published only after the state change to the car dealer
			// reports success.
			yield return msg.WaitForSuccess();
			MessengerHub.Publish(new PreSelectCarDealerMessage(this, neededWeightClass, string.Empty));
		}

		/// <summary>
		/// A failure only unlocks input and leaves the garage view unchanged.
		/// </summary>
		void SelectCarFailure(SelectCarMsg.Failure response)
		{
			AllowInput();
		}
		void SelectCarSuccess(SelectCarMsg.Success response)
		{
			AllowInput();
			OnGarageChanged();
		}
		void SelectCarAndShowHealthPopupSuccess(SelectCarMsg.Success response)
		{
			AllowInput();
			OnGarageChanged();
			// The health popup opens only after listeners have been told that the garage changed.
			ShowCarHealthPopup();
		}
		public string GetCurrentWeightClassName()
		{
			return UserAccount.CurrentlySelectedWeightClass.ToString();
		}
		#endregion
	}
}
