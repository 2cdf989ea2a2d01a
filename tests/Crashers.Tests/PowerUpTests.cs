using System.Linq;
using Crashers.GameStates.Menu;
using GameSparks.StandIn;
using Happy.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	// Power-ups: bought in the shop, on the dark web or on a lost race's result (BuyPowerUp), then equipped for the next race
	// in the power-up bank (one a category; SetEquipPowerUp when the bank closes with changes), opened from the shop, the
	// zone map's race info or the result.
	public class PowerUpTests
	{
		static string Bank()
		{
			return Game.Popup("UI_Popup_PUPBank");
		}

		// In the shop's power-ups: buys the power-up of the pack element, then opens the bank from the purchase's popup.
		static void BuyAndOpenTheBank(string element)
		{
			Assert.True(Phone.Tap("PowerupsTab"));
			Player.Frame();
			Assert.True(Phone.Tap(element));
			// Button0 on the purchase popup opens the bank.
			Assert.True(Player.RunUntil(() => Game.OnScreen("[Button0] \"Power-up bank\""), 5f));
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => Game.OnScreen("== UI_Popup_PUPBank ==") && Game.Interactable("UI_Popup_PUPBank"), 5f));
		}

		static void CloseTheBank(DiContainer container)
		{
			Assert.True(Phone.Tap("Button1"));
			// The bank counts as closed only once it is off screen, the menu is back in Shop and
			// the shop takes taps.
			Assert.True(Player.RunUntil(() => !Game.OnScreen("UI_Popup_PUPBank") && Game.Menu(container).CurrentStateId == MenuStateId.Shop
				&& Game.Interactable("UI_Shop"), 5f));
		}

		[Fact]
		public void ThePlayerBuysAPowerUpInTheShopAndEquipsItInThePowerUpBankForTheNextRace()
		{
			DiContainer container = ShopTests.BootToShop(", \"ShopIntroDone\"");
			UserAccount account = container.Resolve<UserAccount>();

			BuyAndOpenTheBank("BuyPack1");
			GameSparks.Core.GSData purchase = Server.Sent("BuyPowerUp").Single();
			Assert.Equal("Turbo", purchase.GetString("PowerUpId"));
			Assert.Equal("HardCurrency", purchase.GetString("CurrencyId"));
			// The Turbo pack gives 3 charges for gold, which leaves 18.
			Assert.Equal(3f, account.GetPowerupInfoById("Turbo").Charges);
			Assert.Equal(18, account.Currency.HardCurrency);

			// the bank: Turbo owned with its three charges, nothing equipped yet
			Assert.Equal("== UI_Popup_PUPBank ==\n  \"Power-up bank\"\n  \"Impact force\"\n  \"1784\"\n  [Equipped1]\n  [Equipped2]\n  [Equipped3]\n"
				+ "  [Equippable1] \"Turbo\" \"3\"\n  [Equippable2] \"Armadildo\"\n  [Equippable3] \"Lane Lunger\"\n  [Equippable4] \"NOS\"\n  [Equippable5] \"Flasher\"\n"
				+ "  [Equippable6] \"Twitch Switcher\"\n  [Equippable7] \"Mega Turbo\"\n  [Equippable8] \"Gasso\"\n  [Equippable9] \"Teleport\"\n"
				+ "  [Equippable10] \"Super Mega Turbo\"\n  [Equippable11] \"Napalm\"\n  [Equippable12] \"Eezee Shift\"\n  [Equippable13] \"Ring of Steel\"\n"
				+ "  [Equippable14] \"Electro Bastard Ray\"\n  [Equippable15] \"Eezee Peezee Shift\"\n  [Equippable16] \"Slow-Mo\"\n  [Equippable17] \"Plasmaficator\"\n"
				+ "  [Equippable18] \"Full Auto\"\n  [Button0] \"Buy more\"\n  [Button1] \"OK\"\n", Bank());

			// equipped: its slot shows it, the impact force with it (15% more base impact force), one charge is taken by the
			// next race
			Assert.True(Phone.Tap("Equippable1"));
			Player.Frame();
			// 1784 × 1.15 = 2051.6, shown as 2052. The owned count drops from 3 to 2 as soon as
			// Turbo is equipped.
			Assert.Contains("  \"2052\"\n  [Equipped1] \"Turbo\"\n", Bank());
			Assert.Contains("  [Equippable1] \"Turbo\" \"2\"\n", Bank());
			Assert.Equal("Turbo", account.EquippedPowerups["C1"]);

			// OK stores it on the server
			CloseTheBank(container);
			// EquipConfig is compared with newlines and spaces removed, so its formatting does not
			// matter.
			Assert.Equal("{\"C1\":\"Turbo\"}", Server.Sent("SetEquipPowerUp").Single().GetString("EquipConfig").Replace("\n", "").Replace(" ", ""));
			Assert.True(account.IsPowerUpActive(account.GetPowerupInfoById("Turbo")));
		}

		[Fact]
		public void OnePowerUpACategoryIsEquippedOnlyAnOwnedOneCanBeAndABankLeftUnchangedStoresNothing()
		{
			DiContainer container = ShopTests.BootToShop(", \"ShopIntroDone\"");
			UserAccount account = container.Resolve<UserAccount>();
			// the player owned Turbo and NOS (both impact) and buys Armadildo (pedestrians)
			Server.SetAnswer("BuyPowerUp", "{\"scriptData\": {\"PowerItems\": [{\"Id\": \"Turbo\", \"Charges\": 3, \"Type\": \"PowerUp\"},"
				+ " {\"Id\": \"NOS\", \"Charges\": 2, \"Type\": \"PowerUp\"}, {\"Id\": \"Armadildo\", \"Charges\": 3, \"Type\": \"PowerUp\"}],"
				+ " \"Currency\": {\"SoftCurrency\": 500, \"HardCurrency\": 18}}}");
			BuyAndOpenTheBank("BuyPack2");

			// an impact power-up replaces the other
			Assert.True(Phone.Tap("Equippable4"));
			// NOS and Turbo share category C1, so the later tap replaces NOS.
			Assert.True(Phone.Tap("Equippable1"));
			Player.Frame();
			Assert.Equal("Turbo", account.EquippedPowerups["C1"]);
			Assert.Contains("  [Equipped1] \"Turbo\"\n", Bank());
			Assert.Contains("  [Equippable1] \"Turbo\" \"2\"\n  [Equippable2] \"Armadildo\" \"3\"\n  [Equippable3] \"Lane Lunger\"\n  [Equippable4] \"NOS\" \"2\"\n", Bank());

			// one not owned is not equipped; a tap on an equipped slot takes its power-up off
			Assert.True(Phone.Tap("Equippable3"));
			// Lane Lunger is not owned, so no C3 entry appears.
			Assert.False(account.EquippedPowerups.ContainsKey("C3"));
			// Tapping the equipped slot frees C1; Armadildo then goes into C2 and is the only
			// entry.
			Assert.True(Phone.Tap("Equipped1"));
			Assert.True(Phone.Tap("Equippable2"));
			Player.Frame();
			Assert.Equal("C2=Armadildo", string.Join(",", account.EquippedPowerups.Select(pair => pair.Key + "=" + pair.Value)));
			CloseTheBank(container);
			Assert.Equal("{\"C2\":\"Armadildo\"}", Server.Sent("SetEquipPowerUp").Single().GetString("EquipConfig").Replace("\n", "").Replace(" ", ""));

			// opened again and closed without a change: nothing is sent
			BuyAndOpenTheBank("BuyPack2");
			Assert.Contains("  [Equipped2] \"Armadildo\"\n", Bank());
			CloseTheBank(container);
			// Still one SetEquipPowerUp: a bank closed unchanged sends none.
			Assert.Single(Server.Sent("SetEquipPowerUp"));
		}

		[Fact]
		public void ADarkWebPowerUpIsBoughtAfterItsConfirmationAndOneTheServerFindsUnaffordableLeadsToTheShop()
		{
			DiContainer container = ShopTests.BootToHideout(", \"UpgradeTutorialDone\", \"DarkwebUnlocked\", \"DarkwebIntroDone\"");
			UserAccount account = container.Resolve<UserAccount>();
			DarkWebTests.OpenDarkWeb(container);
			Assert.True(Phone.Tap("PowerupsTab"));

			// Turbo for 75 cash (the timed offer's half price), confirmed
			Assert.True(Phone.Tap("BuyWithCash#1"));
			Assert.True(Player.RunUntil(() => Game.OnScreen("\"Buy Turbo for 75 Cash?\""), 5f));
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => account.GetPowerupInfoById("Turbo") != null, 5f));
			Assert.Equal("SoftCurrency", Server.Sent("BuyPowerUp").Single().GetString("CurrencyId"));
			Assert.Equal(350, account.Currency.SoftCurrency);

			// NOS for 4 gold: the server finds the gold missing; the popup leads to the shop's gold
			Server.SetAnswer("BuyPowerUp", "{\"error\": {\"locaId\": \"INSUFFICIENT_FUNDS\"}}");
			Assert.True(Player.RunUntil(() => Game.Interactable("UI_DarkWeb"), 5f));
			Assert.True(Phone.Tap("BuyWithGold#5"));
			Assert.True(Player.RunUntil(() => Game.OnScreen("\"Buy NOS for 4 Gold?\""), 5f));
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => Game.OnScreen("\"Not enough gold\""), 5f));
			Assert.Contains("  \"Not enough gold\"\n  \"You do not have enough gold for this.\"\n  [Button0] \"Shop\"\n  [Button1] \"Nah\"\n", Game.Popup("UI_Popup_2ButtonText"));
			Assert.Null(account.GetPowerupInfoById("NOS"));
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => MenuStateId.Shop.Equals(Game.RootState(container)) && !Game.Menu(container).IsInTransition, 10f));
			// The shop is reached with its gold category set as the one to jump to.
			Assert.Equal(ShopCategories.Gold, account.ShopCategoryToJumpTo);
		}

		// From the start: a returning player who owns a Turbo chooses a race on the zone map and equips it in the bank that
		// the race info's PUPButton opens.
		[Fact]
		public void TheZoneMapsRaceInfoOpensThePowerUpBankWhereAnOwnedPowerUpIsEquippedForThatRace()
		{
			// Turbo is owned with 3 charges from the boot onward, with no purchase in this test.
			DiContainer container = Game.BootToHideout(details => Game.PastTheTutorials(details)
				.Replace("\"PowerItems\": []", "\"PowerItems\": [{\"Id\": \"Turbo\", \"Charges\": 3, \"Type\": \"PowerUp\"}]"));
			UserAccount account = container.Resolve<UserAccount>();
			Game.OpenZoneMap(container);
			Assert.True(Phone.Tap("Light/MainLocation"));
			Player.Run(0.5f);

			Assert.True(Phone.Tap("PUPButton"));
			Assert.True(Player.RunUntil(() => Game.OnScreen("[Equippable1] \"Turbo\" \"3\"") && Game.Interactable("UI_Popup_PUPBank"), 5f));
			Assert.True(Phone.Tap("Equippable1"));
			Assert.True(Phone.Tap("Button1"));
			Assert.True(Player.RunUntil(() => !Game.OnScreen("UI_Popup_PUPBank") && Game.Interactable("UI_ZoneMap_ZoneSelect"), 5f));
			Assert.Equal("{\"C1\":\"Turbo\"}", Server.Sent("SetEquipPowerUp").Single().GetString("EquipConfig").Replace("\n", "").Replace(" ", ""));
			Assert.Equal("Turbo", account.EquippedPowerups["C1"]);
		}

		// A lost race (missed gear shifts) that can be raced again: the result offers a lane and an impact power-up for gold;
		// the first is bought once confirmed, the second is refused for the gold left. Its power-up categories open the bank.
		[Fact]
		public void ALostRacesResultSellsThePowerUpsThatWouldHaveHelpedAndOpensTheBank()
		{
			var run = new RaceRun();
			// The Crash answer pays no cash and records a missed gear shift, and 3 gold remain.
			// The result therefore offers Lane Lunger, then Turbo.
			Server.SetAnswer("Crash", Game.Answer("Events", "Crash").Replace("\"SoftCurrency\": 125", "\"SoftCurrency\": 0")
				.Replace("\"SoftCurrency\": 675, \"HardCurrency\": 20", "\"SoftCurrency\": 550, \"HardCurrency\": 3")
				.Replace("\"EquippedPowerups\": {}", "\"EquippedPowerups\": {}, \"LossRecord\": {\"WasGearShiftMissed\": true}"));
			// Buying Lane Lunger for 2 gold leaves 3 − 2 = 1.
			Server.SetAnswer("BuyPowerUp", "{\"scriptData\": {\"PowerItems\": [{\"Id\": \"LaneLunger\", \"Charges\": 3, \"Type\": \"PowerUp\"}],"
				+ " \"Currency\": {\"SoftCurrency\": 550, \"HardCurrency\": 1}}}");
			run.Launch();
			Assert.True(Player.RunUntil(() => run.At(RaceStateId.Result) && Game.Interactable("UI_Victory"), 60f));
			Assert.False(run.Account.LastRaceResult.PlayerIsWinner);
			Assert.Equal(new[] { "PowerUp_LaneLunger", "PowerUp_Turbo" },
				new[] { "PowerUp1", "PowerUp2" }.Select(name => GameObject.Find(name).GetComponent<HappySpriteSelector>().IconId));

			Assert.True(Phone.Tap("PowerUp1"));
			Assert.True(Player.RunUntil(() => Game.OnScreen("  \"Lane Lunger\"\n  \"Change lanes in a flash.\"\n"), 5f));
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => Game.OnScreen("\"Buy Lane Lunger for 2 Gold?\""), 5f));
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => run.Account.GetPowerupInfoById("LaneLunger") != null, 5f));
			GameSparks.Core.GSData purchase = Server.Sent("BuyPowerUp").Single();
			Assert.Equal(new[] { "LaneLunger", "HardCurrency" }, new[] { "PowerUpId", "CurrencyId" }.Select(purchase.GetString));
			Assert.Equal(1, run.Account.Currency.HardCurrency);
			// A power-up bought on the result is equipped at once in its category, C3.
			Assert.Equal("LaneLunger", run.Account.EquippedPowerups["C3"]);

			Assert.True(Player.RunUntil(() => Phone.Tap("PowerUp2"), 5f));
			// Turbo's 2 gold is more than the 1 left, so its gold button takes no taps.
			Assert.True(Player.RunUntil(() => Game.OnScreen("[Button0] \"Gold\" \"2\" (not interactable)"), 5f));
			Assert.True(Phone.Tap("Button2"));
			Assert.True(Player.RunUntil(() => Game.Interactable("UI_Victory") && Phone.Tap("PowerUpCategories"), 5f));
			Assert.True(Player.RunUntil(() => Game.OnScreen("[Equipped3] \"Lane Lunger\"\n"), 5f));
			// Still only one BuyPowerUp, so Turbo was never bought.
			Assert.Single(Server.Sent("BuyPowerUp"));
		}
	}
}
