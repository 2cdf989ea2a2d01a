/*
 * Drives the game through its hideout to the car upgrade screen and checks buying, pricing and
 * level-up claims against scripted server answers. BootToUpgrades boots with an account whose cash
 * and raw materials are set, then taps into the upgrade state, and Upgraded builds the server's
 * purchase reply. Each test reads the rendered screen text through Phone, sets answers and
 * inspects sent requests through Server, and advances time with Player before asserting on the
 * resolved UserAccount.
 */
using System.Linq;
using Crashers.GameStates.Menu;
using GameSparks.StandIn;
using Newtonsoft.Json.Linq;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	// Car upgrades: a slot's next upgrade bought as the server answers it, the server's refusal, and the level-up's claim.
	public class UpgradeTests
	{
		/// <summary>
		/// The exact screen text of the two-button popup for short cash, where Button0 is Shop and
		/// Button1 declines; the screen's refusal and the server's refusal must both render it.
		/// </summary>
		const string MissingCash = "== UI_Popup_2ButtonText ==\n  \"Not enough cash\"\n  \"You do not have enough cash for this.\"\n  [Button0] \"Shop\"\n  [Button1] \"Nah\"\n";

		static DiContainer BootToUpgrades(int cash, string materials = "{}")
		{
			// Rewrites the account JSON's empty RawMaterialsData to the given materials; this
			// Replace only takes effect while HideoutTests.Account emits exactly that text.
			DiContainer container = Game.BootToHideout(details => HideoutTests.Account(cash)(details).Replace("\"RawMaterialsData\": {}", "\"RawMaterialsData\": " + materials));
			Assert.True(Phone.Tap("UpgradeButton"));
			Assert.True(HideoutTests.Reach(container, HideoutStateId.Upgrade));
			// Half a second lets the upgrade screen settle before callers read it.
			Player.Run(0.5f);
			return container;
		}

		// The server's answer to an upgrade: the car with the slot's level installed, no materials, the cash left.
		static string Upgraded(string carId, string slot, int level, int cashLeft)
		{
			// The reply uses the same scriptData envelope as the boot answers, and its car JSON
			// comes from HideoutTests.OwnedCar with a single slot-to-level entry.
			return new JObject { { "scriptData", new JObject {
				{ "Car", HideoutTests.OwnedCar(carId, new JObject { { slot, level } }) },
				{ "Materials", new JObject() }, { "Currency", new JObject { { "SoftCurrency", cashLeft }, { "HardCurrency", 20 } } } } } }.ToString();
		}

		[Fact]
		public void ThePlayerBuysASlotsNextUpgradeAndSeesItsLevelTheCarsStatsRiseAndTheCashTakenAsAnswered()
		{
			DiContainer container = BootToUpgrades(5000);
			UserAccount account = container.Resolve<UserAccount>();
			// On entry Power is the selected slot, Carma is shown but not interactable, and Power
			// level 1 costs 300.
			Assert.Contains("== UI_Hideout_Upgrade ==\n  [Power] \"Power\"\n  [Armor] \"Armor\"\n  [Handling] \"Handling\"\n  [Carma] \"Carma\" (not interactable)\n"
				+ "  \"Power\"\n  \"Power level 1\"\n  \"More power: your car hits harder.\"\n  [PurchaseButton] \"Upgrade\" \"300\"\n", Phone.Screen());

			Assert.True(Phone.Tap("Armor"));
			Player.Frame();
			Assert.Contains("  \"Armor\"\n  \"Armor level 1\"\n  \"More armor: your car takes less damage.\"\n  [PurchaseButton] \"Upgrade\" \"300\"\n", Phone.Screen());
			// Armor is 100 before buying; the answer below installs level 1.
			Assert.Equal(100f, account.CurrentCar.Stats.Armor);

			// 4700 is the starting 5000 less the 300 shown.
			Server.SetAnswer("BuyUpgrade", Upgraded("Hawk", "Armor", 1, 4700));
			Assert.True(Phone.Tap("PurchaseButton"));
			// Waits for the installed upgrade instead of a fixed delay, then gives the UI a second
			// to refresh.
			Assert.True(Player.RunUntil(() => account.CurrentCar.InstalledUpgrades.ContainsKey(CarUpgrade.SlotType.Armor), 3f));
			Player.Run(1f);

			// Single also asserts that exactly one BuyUpgrade request was sent.
			GameSparks.Core.GSData request = Server.Sent("BuyUpgrade").Single();
			Assert.Equal("Hawk", request.GetString("CarId"));
			Assert.Equal("Armor", request.GetString("Slot"));
			Assert.Equal("SoftCurrency", request.GetString("CurrencyId"));
			Assert.Equal(4700, account.Currency.SoftCurrency);
			// Armor level 1 raises Armor from 100 to 115 and BaseIF to 1050, and the hideout car's
			// stats must follow.
			Assert.Equal(115f, account.CurrentCar.Stats.Armor);
			Assert.Equal(1050f, account.CurrentCar.Stats.BaseIF);
			Assert.Equal(115f, container.Resolve<HideoutCar>().ActiveCarStats.Armor);
			string screen = Phone.Screen();
			// The screen now lists the installed level 1 and the next level 2, whose price doubles
			// to 600.
			Assert.Contains("  \"Armor\"\n  \"Armor level 1\"\n  \"Armor level 2\"\n  \"More armor: your car takes less damage.\"\n  [PurchaseButton] \"Upgrade\" \"600\"\n", screen);
			Assert.Contains("[CurrencyButton] \"4700\"", screen);
			Assert.DoesNotContain("UI_Popup", screen);
		}

		// A material the upgrade takes lowers its price by its share of the balance data's greatest discount (half the price).
		[Fact]
		public void AnOwnedMaterialOfTheUpgradeLowersItsPrice()
		{
			// Owning one unit of material 1 lowers Power level 1 from 300 to 250.
			BootToUpgrades(5000, "{\"1\": 1}");
			Assert.Contains("  \"Power level 1\"\n  \"More power: your car hits harder.\"\n  [PurchaseButton] \"Upgrade\" \"250\"\n", Phone.Screen());
		}

		[Fact]
		public void AnUpgradeThePlayerCannotAffordIsRefusedWithTheMissingCashPopupByTheScreenOrByTheServerWhoseShopOpensTheShop()
		{
			// the screen refuses what the account's cash does not cover, without asking the server
			DiContainer container = BootToUpgrades(200);
			// A price the cash can't cover, 300 against 200, is wrapped in a color tag.
			Assert.Contains("[PurchaseButton] \"Upgrade\" \"<color=#FF0000>300</color>\"", Phone.Screen());
			Assert.True(Phone.Tap("PurchaseButton"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains(MissingCash), 3f));
			// No request was sent, so the refusal was made on the screen.
			Assert.Empty(Server.Sent("BuyUpgrade"));

			// its Shop opens the shop (its state asked for as the popup closes), whose Back returns to the upgrades
			Assert.True(Phone.Tap("Button0"));
			// Both the root state and the current state must be Shop; the longer timeout leaves
			// room for the popup to close before the shop starts.
			Assert.True(Player.RunUntil(() => MenuStateId.Shop.Equals(Game.RootState(container)) && Game.At(container, MenuStateId.Shop), 10f));
			Assert.True(Phone.Tap("UI_Topbar/BackButton"));
			Assert.True(HideoutTests.Reach(container, HideoutStateId.Upgrade));

			// the server refuses for want of cash: told the same way once its loading popup is gone
			container = BootToUpgrades(5000);
			UserAccount account = container.Resolve<UserAccount>();
			// The error's locaId INSUFFICIENT_FUNDS must produce the same popup as the local
			// refusal.
			Server.SetAnswer("BuyUpgrade", "{\"error\": {\"locaId\": \"INSUFFICIENT_FUNDS\"}}");
			Assert.True(Phone.Tap("PurchaseButton"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains(MissingCash), 3f));
			Player.Run(0.5f);

			Assert.DoesNotContain("UI_Popup_Loading", Phone.Screen());
			Assert.Equal("Power", Server.Sent("BuyUpgrade").Single().GetString("Slot"));
			// The refused purchase changes neither the car's upgrades nor the cash.
			Assert.Empty(account.CurrentCar.InstalledUpgrades);
			Assert.Equal(5000, account.Currency.SoftCurrency);
			Assert.True(Phone.Tap("Button1"));
			// Button1 closes the popup and leaves the player on the upgrade screen with the offer
			// unchanged.
			Assert.True(Player.RunUntil(() => !Phone.Screen().Contains("UI_Popup_2ButtonText") && Game.At(container, HideoutStateId.Upgrade), 3f));
			Player.Run(1f);
			Assert.Contains("  \"Power level 1\"\n  \"More power: your car hits harder.\"\n  [PurchaseButton] \"Upgrade\" \"300\"\n", Phone.Screen());
		}

		[Fact]
		public void APendingLevelUpIsShownInTheHideoutAndItsClaimCollectsTheRewardAsAnswered()
		{
			DiContainer container = Game.BootToHideout(json =>
			{
				JObject answer = JObject.Parse(HideoutTests.Account(500)(json));
				// Overrides ExperienceData so that a level 2 reward of 500 soft and 5 hard
				// currency waits to be claimed.
				answer["scriptData"]["UserAccount"]["ExperienceData"] = JObject.Parse("{\"Experience\": 0, \"ExperienceToNextLevel\": 200, \"Level\": 2,"
					+ " \"LevelCanClaim\": true, \"UnclaimedCurrency\": {\"SoftCurrency\": 500, \"HardCurrency\": 5}}");
				return answer.ToString();
			});
			UserAccount account = container.Resolve<UserAccount>();
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("== UI_Popup_LevelUp =="), 3f));
			Player.Run(0.5f);
			Assert.Contains("== UI_Popup_LevelUp ==\n  \"Level up!\"\n  \"You reached a new level.\"\n  \"2\"\n  \"500\"\n  \"5\"\n  [Button0] \"Claim\"\n", Phone.Screen());
			// Showing the popup sends nothing; only Claim sends ClaimLevelUp.
			Assert.Empty(Server.Sent("ClaimLevelUp"));

			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => !account.ExperienceData.LevelCanClaim, 3f));
			Player.Run(0.5f);

			Assert.Single(Server.Sent("ClaimLevelUp"));
			// The account's 500 cash plus the 500 reward gives 1000.
			Assert.Equal(1000, account.Currency.SoftCurrency);
			Assert.Equal(25, account.Currency.HardCurrency);
			string screen = Phone.Screen();
			Assert.DoesNotContain("UI_Popup_LevelUp", screen);
			Assert.Contains("[CurrencyButton] \"1000\"", screen);

			// claimed, it is not shown again when the overview is entered again
			Assert.True(Phone.Tap("UpgradeButton"));
			Assert.True(HideoutTests.Reach(container, HideoutStateId.Upgrade));
			Assert.True(Phone.Tap("UI_Topbar/BackButton"));
			Assert.True(HideoutTests.Reach(container, HideoutStateId.Overview));
			Player.Run(0.5f);
			Assert.DoesNotContain("UI_Popup_LevelUp", Phone.Screen());
		}
	}
}
