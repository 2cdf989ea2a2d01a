/*
 * Builds a car list from every entry in the balance data's car base values and publishes it in one
 * Success message; no failure message is ever published. Each car id starts with default config
 * values built from its base values. When the player's account owns that id, the account's stored
 * values are used instead. Execute runs synchronously, so Success is published before it returns.
 */
using System.Collections.Generic;

using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

using Happy.Messages;

using UnityEngine;

using Zenject;

namespace Crashers.Commands
{
	/// <summary>
	/// Given a reference to the balance data provider it looks up the list of available cars and publishes them as a message.
	/// </summary>
	public class GetListOfAvailableCarsCommand : ICommandFinder, ICommand<GetListOfAvailableCarsMsg>
	{
		private const string LOG_TAG = "GetListOfAvailableCarsCommand";

		private IHappyMessengerHub MessengerHub;
		private IBalanceDataProvider BalanceDataProvider;
		private UserAccount UserAccount;
		private IUnlockSystem<UnlockId> UnlockSystem;

		public GetListOfAvailableCarsCommand(IHappyMessengerHub messengerHub, IBalanceDataProvider balanceDataProvider, UserAccount userAccount, IUnlockSystem<UnlockId> unlockSystem)
		{
			MessengerHub = messengerHub;
			BalanceDataProvider = balanceDataProvider;
			UserAccount = userAccount;
			UnlockSystem = unlockSystem;
		}

		public void Execute(GetListOfAvailableCarsMsg message)
		{
			List<CarConfig> availableCars = GetAvailableCarsFromBalanceData();
            
            MessengerHub.Publish(new GetListOfAvailableCarsMsg.Success(this, availableCars));
		}
		
		private List<CarConfig> GetAvailableCarsFromBalanceData()
		{
			List<CarConfig> availableCars = new List<CarConfig>();
			
			// The list follows the enumeration order of CarBaseValues.
			foreach (var carValuePair in BalanceDataProvider.CarBaseValues)
			{
				string carId = carValuePair.Key;
				CarBaseValues carBaseValues = carValuePair.Value;
				
				CarConfigValues carConfigValues = new CarConfigValues(carId, carBaseValues);
				
				// Example: if the balance data lists cars A and B and the player owns B, A gets
				// default values and B gets the account's stored values.
				if (UserAccount.OwnedCars.ContainsKey(carId))
				{
					carConfigValues = UserAccount.OwnedCars[carId];
				}
				
				availableCars.Add(new CarConfig(carConfigValues, BalanceDataProvider, UnlockSystem, UserAccount));
			}
			
			return availableCars;
        }

        public static new void _ForceAoT()
        {
            CommandDispatcher dis = null;
            dis.RegisterCommand<GetListOfAvailableCarsMsg>();
            CommandFactory fac = null;
            fac.Create<GetListOfAvailableCarsMsg>();
        }

		public static new void RegisterWithDispatcher(ICommandDispatcher dispatcher)
		{
		    dispatcher.RegisterCommand<GetListOfAvailableCarsMsg>();
		}		
	}
}
