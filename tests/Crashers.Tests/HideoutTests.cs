using System.Linq;
using Crashers.GameStates.Menu;
using GameSparks.StandIn;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	// The hideout: the overview, its garage (the player's cars; another one made the current car), the weight class
	// selection on the way to the car dealer, and where the overview's buttons lead.
	public class HideoutTests
	{
		// The account of a returning player past the hideout's tutorials, with this cash and these cars besides the Hawk
		// (the Hawk selected), who has raced once in the Light zone.
		internal static System.Func<string, string> Account(int cash, params string[] cars)
		{
			// Meant as BootToHideout's account function; it runs on the answer text after the
			// PlayerNameSet replacement.
			return json =>
			{
				JObject answer = JObject.Parse(json);
				// Expects scriptData.UserAccount. A missing key yields null, and the next index
				// then throws.
				JObject account = (JObject)answer["scriptData"]["UserAccount"];
				// Replaces every unlock, including those set from the answer file.
				account["Unlocks"] = new JArray("PlayerNameSet", "ShowCarAllowed", "UpgradeTutorialDone", "GarageUnlocked", "GarageIntroDone", "DarkwebUnlocked", "DarkwebIntroDone",
					"ZoneMapIntroDone", "ZoneMapTutorialDone", "ZoneMapGrindTutorialDone", "ZoneBuyCarReminderZoneDone", "ZoneBuyCarReminderDone", "ShopIntroDone");
				account["Currency"]["SoftCurrency"] = cash;
				account["Zones"]["Light"]["MainLocationProgress"] = 1;
				foreach (string car in cars)
					account["OwnedCars"][car] = OwnedCar(car);
				return answer.ToString();
			};
		}

		// An owned car of the account, not new, with these upgrades installed (none by default).
		internal static JObject OwnedCar(string carId, JObject installedUpgrades = null)
		{
			return new JObject { { "CarId", carId }, { "InstalledUpgrades", installedUpgrades ?? new JObject() }, { "UnlockedItems", new JArray() }, { "IsNew", false } };
		}

		// Runs until the hideout is in the state and the root's change to it is done (the next change is taken).
		internal static bool Reach(DiContainer container, HideoutStateId state)
		{
			// Both checks are needed: At only sees the hideout machine, while the root's active
			// state shows its change is done.
			return Player.RunUntil(() => Game.At(container, state) && state.Equals(Game.RootState(container)), 5f);
		}

		[Fact]
		public void AnotherCarTappedInTheGarageIsTheCurrentCarOfTheOverviewAndTheShowroomAndTheServerIsToldWhenTheHideoutIsLeft()
		{
			DiContainer container = Game.BootToHideout(Account(5000, "Eagle"));
			UserAccount account = container.Resolve<UserAccount>();
			Assert.Contains("== UI_Garage ==\n  [GarageSlot0] \"Hawk\" \"Selected\"\n  [GarageSlot1] \"Eagle\"\n  [GarageSlot2] \"Buy a car\"\n"
				+ "  [GarageSlot3] (not interactable)\n", Phone.Screen());

			Assert.True(Phone.Tap("GarageSlot1"));
			// The selection takes effect over the following frames.
			Player.Run(0.5f);

			Assert.Equal("Eagle", account.CurrentCarId);
			Assert.Equal("Eagle", GameObject.Find("UI_Hideout_Overview").GetComponent<UI_Hideout_Overview>().GetSelectedCar().CarId);
			Assert.Equal("Eagle", container.Resolve<HideoutCar>().ActiveConfig.CarId);
			Assert.Contains("[GarageSlot0] \"Hawk\"\n  [GarageSlot1] \"Eagle\" \"Selected\"\n", Phone.Screen());
			Assert.True(Game.At(container, HideoutStateId.Overview));
			// The server is told only when the hideout is left, not on the tap.
			Assert.Empty(Server.Sent("SelectCar"));

			// the hideout left for the zone map, the garage hides and the server is told; its answer is the account's
			Assert.True(Phone.Tap("RaceButton"));
			Assert.True(Player.RunUntil(() => Server.Sent("SelectCar").Count == 1, 5f));
			Assert.Equal("Eagle", Server.Sent("SelectCar").Single().GetString("CarId"));
			Assert.Equal("Light", Server.Sent("SelectCar").Single().GetString("WeightClass"));
			Assert.True(Player.RunUntil(() => container.Resolve<IGameStateMachine<MenuStateId>>().CurrentStateId == MenuStateId.ZoneMap, 5f));
			// The Eagle is stored for the Light class, matching the WeightClass sent.
			Assert.Equal("Eagle", account.SelectedCars[WeightClass.Light]);
			Assert.Equal("Eagle", account.CurrentCar.CarId);
		}

		[Fact]
		public void TheGaragesFreeSlotLeadsThroughTheWeightClassSelectionToTheDealerWhoseClassesShowTheirCars()
		{
			DiContainer container = Game.BootToHideout(Account(5000));
			// With only the Hawk, slot 1 is the free slot.
			Assert.Contains("[GarageSlot0] \"Hawk\" \"Selected\"\n  [GarageSlot1] \"Buy a car\"\n  [GarageSlot2] (not interactable)\n", Phone.Screen());

			Assert.True(Phone.Tap("GarageSlot1"));
			Assert.True(Reach(container, HideoutStateId.WeightclassSelection));
			Assert.Contains("== UI_WeightclassSelection ==\n  \"Choose a weight class\"\n  [Light] \"Lightweight\"\n  [Middle] \"Middleweight\"\n", Phone.Screen());

			// back, and there again: a class chosen leads to the dealer
			Assert.True(Phone.Tap("UI_WeightclassSelection/BackButton"));
			Assert.True(Reach(container, HideoutStateId.Overview));
			Assert.True(Phone.Tap("GarageSlot1"));
			Assert.True(Reach(container, HideoutStateId.WeightclassSelection));
			Assert.True(Phone.Tap("Middle"));
			Assert.True(Reach(container, HideoutStateId.CarDealer));
			Player.Run(0.5f);

			// the dealer opens on the class chosen, with its cars; each class swiped to shows its cars
			Assert.Contains("  \"Middleweight\"\n  \"Degoryan\"\n  [SoftCurrencyPurchaseButton] \"8000\" \"Locked\"\n", Game.Canvas("UI_CarDealer"));
			Assert.True(Phone.Swipe("right"));
			// One frame for the dealer to show the swiped-to class.
			Player.Frame();
			// The Hawk is a Lightweight car, so this account has no Middleweight car, which the
			// Middle district below relies on.
			Assert.Contains("  \"Lightweight\"\n  \"Hawk\"\n", Phone.Screen());
			Assert.True(Phone.Swipe("left"));
			Player.Frame();
			Assert.Contains("  \"Middleweight\"\n  \"Degoryan\"\n", Phone.Screen());

			// the zone map's way to the dealer for a district without a car for it: the dealer on that district's class
			Assert.True(Phone.Tap("UI_Topbar/BackButton"));
			Assert.True(Reach(container, HideoutStateId.WeightclassSelection));
			Assert.True(Phone.Tap("UI_WeightclassSelection/BackButton"));
			Assert.True(Reach(container, HideoutStateId.Overview));
			Game.OpenZoneMap(container);
			Assert.True(Phone.Tap("Indicators/Middle"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("[Button0] \"Car dealer\""), 5f));
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => Game.Canvas("UI_CarDealer").Contains("  \"Middleweight\"\n  \"Degoryan\"\n"), 5f));
		}

		[Fact]
		public void TheOverviewsButtonsLeadToTheirStatesAndTheTopBarsBackButtonReturns()
		{
			DiContainer container = Game.BootToHideout(Account(5000, "Eagle"));

			Assert.True(Phone.Tap("CarDealerButton"));
			Assert.True(Reach(container, HideoutStateId.CarDealer));
			Assert.Contains("== UI_CarDealer ==", Phone.Screen());
			Assert.DoesNotContain("== UI_Hideout_Overview ==", Phone.Screen());
			Assert.True(Phone.Tap("UI_Topbar/BackButton"));
			Assert.True(Reach(container, HideoutStateId.Overview));
			Assert.Contains("== UI_Hideout_Overview ==", Phone.Screen());

			Assert.True(Phone.Tap("UpgradeButton"));
			Assert.True(Reach(container, HideoutStateId.Upgrade));
			Assert.Contains("== UI_Hideout_Upgrade ==", Phone.Screen());
			Assert.True(Phone.Tap("UI_Topbar/BackButton"));
			Assert.True(Reach(container, HideoutStateId.Overview));

			// the upgrade screen gone, the account's changes still reach the garage and the zone map
			UserAccount account = container.Resolve<UserAccount>();
			Assert.True(Phone.Tap("GarageSlot1"));
			// The garage tap takes effect over the following frames.
			Player.Run(0.5f);
			Assert.Equal("Eagle", container.Resolve<HideoutCar>().ActiveConfig.CarId);
			Game.OpenZoneMap(container);
			Assert.True(Phone.Tap("Light/MainLocation"));
			Player.Run(0.5f);
			Assert.Equal("Light_Main1", account.SelectedRaceData.RaceId);
		}

		// After the car dealer's tutorial, before the upgrade tutorial and the second race won, the overview lets the player
		// race, also once the account has changed.
		[Fact]
		public void BeforeTheUpgradeTutorialTheOverviewLetsThePlayerWhoBoughtACarRaceAlsoAfterTheAccountChanged()
		{
			// Account is not used: the unlocks include BuyCarTutorialFinished and lack
			// UpgradeTutorialDone.
			DiContainer container = Game.BootToHideout(details => details.Replace("\"Unlocks\": [\"PlayerNameSet\"]", "\"Unlocks\": [\"PlayerNameSet\", \"ShowCarAllowed\", \"BuyCarTutorialFinished\"]"));
			Assert.True(Game.Interactable("RaceButton"));

			// The account change reaches the overview's listeners; the Race button must stay
			// interactable after it.
			container.Resolve<UserAccount>().TriggerChangeMessage();
			Player.Frame();
			Assert.True(Game.Interactable("RaceButton"));
		}

		[Fact]
		public void EachScreenOfTheHideoutReachedByTheZoneMapsHideoutButtonGoesBackToTheOverview()
		{
			DiContainer container = Game.BootToHideout(Account(5000));
			// The states belong to two machines, hence object. They are compared with RootState,
			// the innermost active state.
			var screens = new (string Button, object State)[] { ("CarDealerButton", HideoutStateId.CarDealer), ("UpgradeButton", HideoutStateId.Upgrade),
				("DarkwebButton", MenuStateId.DarkWeb), ("GoldButton", MenuStateId.Shop) };
			foreach (var screen in screens)
			{
				Game.OpenZoneMap(container);
				Assert.True(Phone.Tap("HideoutButton"));
				Assert.True(Reach(container, HideoutStateId.Overview));
				Assert.True(Phone.Tap(screen.Button));
				// Both the root state and the menu's transition are checked, as the Dark Web and
				// Shop screens are menu states.
				Assert.True(Player.RunUntil(() => screen.State.Equals(Game.RootState(container)) && !Game.Menu(container).IsInTransition, 10f));
				Assert.True(Phone.Tap("UI_Topbar/BackButton"));
				// The button name tells which screen failed to return.
				Assert.True(Reach(container, HideoutStateId.Overview), screen.Button);
				Assert.Contains("[OptionsButton]", Game.Canvas("UI_Topbar"));
			}
		}
	}
}
