/*
 * Drives the hideout's car dealer through taps and waits. BootToDealer boots an account with a
 * given amount of cash and any extra owned cars, opens the dealer and lets it settle. A purchase
 * goes through a confirmation popup before any BuyCar is sent. The server's answer to it is built
 * by Bought from the live account, so that answer changes only the cars, the selection and the
 * cash. Tests then check the sent requests, the account resolved from the container and the screen
 * dump.
 */
using System.Linq;
using Crashers.GameStates.Menu;
using GameSparks.StandIn;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	// The car dealer: the cars of each weight class with their prices, a purchase as the server answers it, what the
	// dealer refuses itself, and getting into another owned car.
	public class CarDealerTests
	{
		/// <summary>
		/// The cars are extra owned cars passed to HideoutTests.Account; "Eagle", for instance,
		/// makes it owned for the get-in test.
		/// </summary>
		static DiContainer BootToDealer(int cash, params string[] cars)
		{
			DiContainer container = Game.BootToHideout(HideoutTests.Account(cash, cars));
			Assert.True(Phone.Tap("CarDealerButton"));
			Assert.True(HideoutTests.Reach(container, HideoutStateId.CarDealer));
			// Half a second runs after the dealer state is reached, before the first tap.
			Player.Run(0.5f);
			return container;
		}

		static Color PriceColour()
		{
			// The cost label's colour marks affordability: white with 5000 cash against the
			// Eagle's 2500, red with 1000.
			return GameObject.Find("UI_CarDealer/SoftCurrencyPurchaseButton/Cost").GetComponent<Text>().color;
		}

		// The server's answer to a purchase: the account with the car bought (selected in its class) and the cash left.
		static string Bought(UserAccount account, string carId, int cashLeft)
		{
			// Copying the account's owned cars and adding the bought one keeps every car already
			// owned in the answer. The new car is also sent alone as Car and is selected under
			// "Light".
			JObject owned = JObject.FromObject(account.OwnedCars);
			owned[carId] = HideoutTests.OwnedCar(carId);
			// Unlocks, zones and gold come straight from the account, so the answer alters only
			// cars, selection and cash.
			return new JObject { { "scriptData", new JObject {
				{ "Car", owned[carId] }, { "OwnedCars", owned }, { "SelectedCars", new JObject { { "Light", carId } } },
				{ "Unlocks", JArray.FromObject(account.Unlocks.Select(unlock => unlock.ToString())) }, { "ZoneData", JObject.FromObject(account.Zones) },
				{ "Currency", new JObject { { "SoftCurrency", cashLeft }, { "HardCurrency", account.Currency.HardCurrency } } } } } }.ToString();
		}

		static bool PopupShown(string view)
		{
			// Only the exact header line of the view counts, not any mention of its name.
			return Phone.Screen().Contains("== " + view + " ==");
		}

		// Runs until the popup is on screen, and on for the player's glance at it.
		static bool Shown(string view)
		{
			// This returns whether the popup appeared within 3 seconds, but runs the extra half
			// second either way.
			bool shown = Player.RunUntil(() => PopupShown(view), 3f);
			Player.Run(0.5f);
			return shown;
		}

		[Fact]
		public void TheDealerShowsTheClassesCarsWithPricesAndBuysOneForCashAsTheServerAnswers()
		{
			DiContainer container = BootToDealer(5000);
			UserAccount account = container.Resolve<UserAccount>();
			Assert.Contains("  \"Owned\"\n  \"Lightweight\"\n  \"Hawk\"\n", Phone.Screen());

			Assert.True(Phone.Tap("Car1"));
			// One frame lets the dealer show the tapped car before the screen is read.
			Player.Frame();
			Assert.Contains("  \"Buy car\"\n  \"Lightweight\"\n  \"Eagle\"\n  [SoftCurrencyPurchaseButton] \"2500\"\n  [HardCurrencyPurchaseButton] \"25\"\n", Phone.Screen());
			Assert.Equal(Color.white, PriceColour());

			// The answer is set before tapping so that the BuyCar sent after confirmation receives
			// it: 5000 minus 2500 leaves 2500.
			Server.SetAnswer("BuyCar", Bought(account, "Eagle", 2500));
			Assert.True(Phone.Tap("SoftCurrencyPurchaseButton"));
			Assert.True(Shown("UI_Popup_2ButtonText"));
			Assert.Contains("  \"Buy this car?\"\n  \"Do you want to buy this car for cash?\"\n  [Button0] \"Buy\"\n  [Button1] \"Nah\"\n", Phone.Screen());
			// Nothing is sent before the confirmation's Buy.
			Assert.Empty(Server.Sent("BuyCar"));
			Assert.True(Phone.Tap("Button0"));
			// The run continues a second beyond the account update so the screen can redraw before
			// it is read.
			Assert.True(Player.RunUntil(() => account.OwnedCars.ContainsKey("Eagle"), 3f));
			Player.Run(1f);

			GameSparks.Core.GSData request = Server.Sent("BuyCar").Single();
			Assert.Equal("Eagle", request.GetString("CarId"));
			Assert.Equal("SoftCurrency", request.GetString("CurrencyId"));
			// The request flags the purchase as confirmed with 1.
			Assert.Equal(1, request.GetInt("ConfirmedPurchase"));
			Assert.Equal(2500, account.Currency.SoftCurrency);
			Assert.Equal("Eagle", account.CurrentCarId);
			string screen = Phone.Screen();
			Assert.Contains("  \"Owned\"\n  \"Lightweight\"\n  \"Eagle\"\n", screen);
			Assert.Contains("[CurrencyButton] \"2500\"", screen);
			// The bought car joins the garage as selected, from the answer's SelectedCars.
			Assert.Contains("[GarageSlot0] \"Hawk\"\n  [GarageSlot1] \"Eagle\" \"Selected\"\n", screen);
			Assert.DoesNotContain("UI_Popup_Loading", screen);
			Assert.True(Game.At(container, HideoutStateId.CarDealer));
		}

		[Fact]
		public void ACarThePlayerCannotAffordOrNotBuyYetIsRefusedByTheDealerWithoutAskingTheServer()
		{
			DiContainer container = BootToDealer(1000);

			// the Eagle's price shown as not affordable; buying it points to the shop
			Assert.True(Phone.Tap("Car1"));
			Player.Frame();
			Assert.Contains("  \"Eagle\"\n  [SoftCurrencyPurchaseButton] \"2500\"\n", Phone.Screen());
			Assert.Equal(Color.red, PriceColour());
			Assert.True(Phone.Tap("SoftCurrencyPurchaseButton"));
			Assert.True(Shown("UI_Popup_2ButtonText"));
			Assert.Contains("  \"Not enough cash\"\n  \"You do not have enough cash for this.\"\n  [Button0] \"Shop\"\n  [Button1] \"Nah\"\n", Phone.Screen());
			Assert.True(Phone.Tap("Button1"));
			Assert.True(Player.RunUntil(() => !PopupShown("UI_Popup_2ButtonText") && Game.At(container, HideoutStateId.CarDealer), 3f));

			// the Degoryan's zone is not unlocked
			Assert.True(Phone.Swipe("left"));
			Player.Frame();
			Assert.Contains("  \"Degoryan\"\n  [SoftCurrencyPurchaseButton] \"8000\" \"Locked\"\n", Phone.Screen());
			Assert.True(Phone.Tap("SoftCurrencyPurchaseButton"));
			Assert.True(Shown("UI_Popup_1ButtonText"));
			Assert.Contains("  \"Zone locked\"\n  \"Unlock this car's zone first.\"\n  [Button0] \"OK\"\n", Phone.Screen());

			// Neither refusal reached the server or touched the 1000 cash.
			Assert.Empty(Server.Sent("BuyCar"));
			Assert.Equal(1000, container.Resolve<UserAccount>().Currency.SoftCurrency);
		}

		[Fact]
		public void APurchaseTheServerRefusesIsToldInAnErrorPopupAndTheAccountStaysAsItWas()
		{
			DiContainer container = BootToDealer(5000);
			UserAccount account = container.Resolve<UserAccount>();
			// The game shows CAR_NOT_FOR_SALE as the Error popup's message.
			Server.SetAnswer("BuyCar", "{\"error\": {\"locaId\": \"CAR_NOT_FOR_SALE\"}}");

			Assert.True(Phone.Tap("Car1"));
			Assert.True(Phone.Tap("SoftCurrencyPurchaseButton"));
			Assert.True(Shown("UI_Popup_2ButtonText"));
			// Button0 is the confirmation's Buy, so exactly one BuyCar is sent and refused.
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Shown("UI_Popup_1ButtonText"));

			string screen = Phone.Screen();
			Assert.Contains("== UI_Popup_1ButtonText ==\n  \"Error\"\n  \"This car is not for sale yet.\"\n  [Button0] \"OK\"\n", screen);
			Assert.DoesNotContain("UI_Popup_Loading", screen);
			Assert.Single(Server.Sent("BuyCar"));
			Assert.False(account.OwnedCars.ContainsKey("Eagle"));
			Assert.Equal(5000, account.Currency.SoftCurrency);
			Assert.Equal("Hawk", account.CurrentCarId);
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => !PopupShown("UI_Popup_1ButtonText") && Game.At(container, HideoutStateId.CarDealer), 3f));
			// After OK the dealer still offers the Eagle for sale.
			Assert.Contains("  \"Buy car\"\n  \"Lightweight\"\n  \"Eagle\"\n", Phone.Screen());
		}

		[Fact]
		public void GettingIntoAnotherOwnedCarAsksTheServerWhoseAnswerMakesItTheCurrentCar()
		{
			// The Eagle is already owned, so Car1 offers Get in rather than purchase buttons.
			DiContainer container = BootToDealer(5000, "Eagle");
			UserAccount account = container.Resolve<UserAccount>();

			Assert.True(Phone.Tap("Car1"));
			Player.Frame();
			Assert.Contains("  \"Owned\"\n  \"Lightweight\"\n  \"Eagle\"\n  [GetInButton] \"Get in\"\n", Phone.Screen());
			Assert.True(Phone.Tap("GetInButton"));
			// Only the server's SelectCar answer makes the Eagle current.
			Assert.True(Player.RunUntil(() => account.CurrentCarId == "Eagle", 3f));

			Assert.Equal("Eagle", Server.Sent("SelectCar").Single().GetString("CarId"));
			Player.Frame();
			// Once the Eagle is current, Get in gives way to the HardCurrencyPurchaseButton and
			// Upgrade.
			Assert.Contains("  \"Owned\"\n  \"Lightweight\"\n  \"Eagle\"\n  [HardCurrencyPurchaseButton] \"25\"\n  [UpgradeButton] \"Upgrade\"\n", Phone.Screen());
			Assert.Contains("[GarageSlot0] \"Hawk\"\n  [GarageSlot1] \"Eagle\" \"Selected\"\n", Phone.Screen());
		}
	}
}
