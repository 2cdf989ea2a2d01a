/*
 * Builds a garage slot view from the account's owned cars and sends the selected car to the
 * backend when the screen hides, if it differs from the car recorded in Show. SelectCar only
 * updates the account locally; the request sent from Hide confirms it and raises OnGarageChanged
 * on success.
 */
namespace Crashers
{
	using System.Collections.Generic;
	using UnityEngine;
	using Foundation;
	using Zenject;
	using Happy.Messages;

	/// <summary>
	/// Data holder for an ordered slot list, filled by the UI_Garage Garage property.
	/// </summary>
	public class Garage
	{
		public class Slot
		{
			public enum EState
			{
				NotUsed,
				PurchasePossible,
				Used,
				Selected
			}

			public EState State;
			public CarConfig Car;
		}

		public List<Slot> GarageSlots = new List<Slot>();
	}
	public class UI_Garage : UIScreen
	{
		[Inject] private IHappyMessengerHub MessengerHub = default;
		[Inject] private IGameStateMachine<GameStates.GameStateId> GSM = default;
		[Inject] private IBalanceDataProvider BalanceDataProvider = default;
		[Inject] private UserAccount UserAccount = default;
		[Inject] private GameSparksUtil GameSparksUtil = default;

		public event System.Action OnGarageChanged = delegate { };

		public Garage Garage
		{
			get
			{
				// A new Garage is built on each read, so callers get a fresh snapshot and changes
				// to it do not reach the account.
				Garage garage = new Garage();
				Dictionary<string, CarConfigValues> ownedCars = UserAccount.OwnedCars;
				string selectedCarId = UserAccount.SelectedCars[UserAccount.CurrentlySelectedWeightClass];

				foreach (var carEntry in ownedCars)
				{
					// Only the car selected for the current weight class is marked Selected; all
					// other owned cars are Used.
					if (carEntry.Key == selectedCarId)
					{
						garage.GarageSlots.Add(new Garage.Slot
						{
							State = Garage.Slot.EState.Selected, Car = UserAccount.GetCarConfig(carEntry.Key)
						});
					}
					else
					{
						garage.GarageSlots.Add(new Garage.Slot
						{
							State = Garage.Slot.EState.Used, Car = UserAccount.GetCarConfig(carEntry.Key)
						});
					}
				}

				int totalCarCount = GetTotalCarCount();
				// At most one PurchasePossible slot is added, and only while the balance data
				// lists more cars than are owned.
				if (totalCarCount > ownedCars.Count)
				{
					garage.GarageSlots.Add(new Garage.Slot
						{State = Garage.Slot.EState.PurchasePossible});
				}

				// Pads with NotUsed up to the owned slot count; e.g. 3 owned of 10 cars with 5
				// slots gives 3 car slots, 1 purchase slot and 1 empty slot; if the slots are
				// already filled, nothing is added.
				while (garage.GarageSlots.Count < UserAccount.OwnedCarSlots)
				{
					garage.GarageSlots.Add(new Garage.Slot {State = Garage.Slot.EState.NotUsed});
				}

				return garage;
			}
		}

		private string backendCar;

		#region Base Overrides
		public override void Show()
		{
			// Records the selection at open so Hide can tell whether it changed.
			backendCar = this.UserAccount.SelectedCars[this.UserAccount.CurrentlySelectedWeightClass];
			base.Show();
		}

		/// <summary>
		/// SelectCarMsg is sent only when the current weight class's selection differs from the one
		/// recorded in Show; the request runs as a routine and the hide does not wait for it.
		/// </summary>
		public override Task Hide()
		{
			// Check if we really changed the car and not went out in another way
			if(backendCar != this.UserAccount.SelectedCars[this.UserAccount.CurrentlySelectedWeightClass])
			{
				// Change zone in backend
				TaskManager.StartRoutine(this.GameSparksUtil.Co_PublishMessageAndAwaitResponse<SelectCarMsg, SelectCarMsg.Success,
						SelectCarMsg.Failure> (new SelectCarMsg(this, this.UserAccount.SelectedCars[this.UserAccount.CurrentlySelectedWeightClass], this.UserAccount.CurrentlySelectedWeightClass), 
						response => SelectCarSuccess(response), 
						response => SelectCarFailure(response)), string.Empty);
			}
			
			return base.Hide();
		}
		#endregion

		#region Implementation
		private int GetTotalCarCount()
		{
			return BalanceDataProvider.CarBaseValues.Count;
		}

		private void StartRace()
		{
			MessengerHub.Publish(new GotoGSMState<GameStates.GameStateId>(this, GameStates.GameStateId.Race, false, false));
		}

		public void SelectCar(string carId)
		{
			CarConfig carConfig = UserAccount.GetCarConfig(carId);
			// Stores the car under its own weight class, then switches the current weight class to
			// it, so the garage view marks it Selected; the zone id is that weight class as a
			// string.
			UserAccount.SelectedCars[carConfig.WeightClass] = carId;
			
			UserAccount.SetWeightClass(carConfig.WeightClass);
			UserAccount.CurrentZoneId = carConfig.WeightClass.ToString();
			
			UserAccount.TriggerChangeMessage();
		}

		public void GoToCarDealer()
		{
			MessengerHub.Publish(new GotoGSMState<GameStates.Menu.HideoutStateId>(this, GameStates.Menu.HideoutStateId.WeightclassSelection, true, false));
		}

		#endregion
		#region Backend Communication

		private void SelectCarFailure(SelectCarMsg.Failure response)
		{
			
		}

		private void SelectCarSuccess(SelectCarMsg.Success response)
		{
			// Raised only after the backend accepts the selection sent from Hide.
			OnGarageChanged();
		}

		#endregion

		public string GetCurrentWeightClassName()
		{
			return UserAccount.CurrentlySelectedWeightClass.ToString();
		}
	}
}
