using System.Linq;
using Crashers.GameStates.Menu;
using GameSparks.StandIn;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	// Car health and repair: the car health popup (from the zone map, its car select, the top bar's health "+"), its repairs and
	// overcharge as the server answers them, health for a video, and the health that comes back with
	// time (the balance data's 36 seconds a point, on the game's clock).
	public class CarHealthTests
	{
		// A returning player past the tutorials (the car health's too) whose car is at this health, with this account's
		// gold and materials, is in the hideout.
		static DiContainer BootDamaged(int health, int gold = 20, string materials = "{}")
		{
			// Each Replace needs the default account's text exactly as written here. A mismatch
			// silently leaves the default in place (100 health, 20 gold, no materials).
			return Game.BootToHideout(details => Game.PastTheTutorials(details, ", \"CarHealthIntroDone\"")
				.Replace("\"PlayerHealthData\": {\"CurrentHealth\": 100", "\"PlayerHealthData\": {\"CurrentHealth\": " + health)
				.Replace("\"HardCurrency\": 20", "\"HardCurrency\": " + gold)
				.Replace("\"RawMaterialsData\": {}", "\"RawMaterialsData\": " + materials));
		}

		// The same player taps Race in the hideout and, on the zone map, the first campaign race (it costs 10 health).
		static DiContainer BootToRaceInfo(int health)
		{
			DiContainer container = BootDamaged(health);
			Game.OpenZoneMap(container);
			Assert.True(Phone.Tap("Light/MainLocation"));
			Player.Run(0.5f);
			return container;
		}

		// The top bar's health "+" opens the popup.
		static void OpenFromTopBar()
		{
			Assert.True(Phone.Tap("HealthPlusButton"));
			Assert.True(Player.RunUntil(() => Popup().Contains("[CloseButton]"), 5f));
		}

		static string Popup()
		{
			// This is empty when the popup is not on screen, which the tests use to tell that it
			// has closed.
			return Game.Popup("UI_Popup_CarHealth");
		}

		// A purchase for gold: its button, then the confirmation's buy.
		static void BuyConfirmed(string button, string confirmation)
		{
			Assert.True(Phone.Tap(button));
			Player.Frame();
			// The confirmation shows a frame after the tap. The purchase goes out only with
			// ConfirmButton.
			Assert.Contains("\"" + confirmation + "\"\n  [ConfirmButton] \"Buy\"\n", Popup());
			Assert.True(Phone.Tap("ConfirmButton"));
		}

		[Fact]
		public void ACarTooDamagedToRaceShowsItsHealthInThePopupWhichRisesWithTimeAndARepairForGoldLetsItRace()
		{
			// 5 health is below the race's 10, so the race does not start.
			DiContainer container = BootToRaceInfo(5);
			UserAccount account = container.Resolve<UserAccount>();
			IGameStateMachine<ZonemapStateId> zoneMap = container.Resolve<IGameStateMachine<ZonemapStateId>>();

			// the race costs 10 health: the car, at 5, is sent to the car health popup instead
			Assert.True(Phone.Tap("RaceButton"));
			Assert.True(Player.RunUntil(() => Popup().Contains("[CloseButton]"), 5f));
			// From 5 health, 95 points at 36 seconds each is 3420 seconds, 00:57:00. Only "00:5"
			// is checked, so the seconds spent booting don't matter.
			Assert.StartsWith("== UI_Popup_CarHealth ==\n  \"Car health\"\n  \"5/100\"\n  \"Full health in\"\n  \"00:5", Popup());
			Assert.Contains("[StandardRepairButton] \"Repair\" \"5\"\n  [OverchargeButton] \"Overcharge\"\n  [InstantRepairButton] \"Repair with materials\"\n"
				+ "  [VideoButton] \"Watch a video for health\" \"25\"\n  [CloseButton] \"Close\"\n", Popup());
			Assert.Empty(Server.Sent("SelectRace"));

			// a point of health every 36 seconds
			Player.Run(73f);
			Assert.Equal(7, account.PlayerHealth.UpdatedCurrentHealth);
			Assert.Contains("\"7/100\"", Popup());
			Assert.Contains("\"7/100\"", Game.Canvas("UI_Topbar"));

			// the standard repair for the first zone's 5 gold: the health and gold as answered, the bar counts up to them
			BuyConfirmed("StandardRepairButton", "Repair your car for 5 gold?");
			Assert.True(Player.RunUntil(() => account.Currency.HardCurrency == 15, 5f));
			Assert.Equal("stand-in-session", Server.Sent("BuyStandardRepair").Single().GetString("SessionId"));
			Assert.Equal(100, account.PlayerHealth.UpdatedCurrentHealth);
			Assert.Contains("[GoldButton] \"15\"", Game.Canvas("UI_Topbar"));
			// The bar counts up for up to a minute. At full health, the standard repair can't be
			// bought.
			Assert.True(Player.RunUntil(() => Popup().Contains("\"100/100\"\n  \"Full health in\"\n  \"00:00:00\"\n"), 60f));
			Assert.Contains("[StandardRepairButton] \"Repair\" \"5\" (not interactable)", Popup());

			// closed once the bar has counted up, the race goes on to its story
			Assert.True(Player.RunUntil(() => Popup().Contains("[CloseButton] \"Close\"\n"), 5f));
			Assert.True(Phone.Tap("CloseButton"));
			// The popup must be gone and the zone map taking touches before Race is tapped again,
			// now with 100 health.
			Assert.True(Player.RunUntil(() => Popup() == "" && Game.Interactable("UI_ZoneMap"), 5f));
			Assert.True(Phone.Tap("RaceButton"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("== UI_StoryOverlay =="), 5f));
			Assert.Equal(ZonemapStateId.Story, zoneMap.CurrentStateId);
		}

		[Fact]
		public void WithoutAVideoThePopupSaysSoAndAVideoWatchedToItsEndGivesTheHealthAnswered()
		{
			DiContainer container = BootDamaged(50);
			UserAccount account = container.Resolve<UserAccount>();
			OpenFromTopBar();

			Assert.True(Phone.Tap("VideoButton"));
			// No video is offered yet, so the popup says so and nothing goes to the server.
			Assert.True(Player.RunUntil(() => Popup().Contains("No video"), 5f));
			Assert.Contains("  \"No video available right now. Try again later.\"\n  [NoVideoOkButton] \"OK\"\n", Popup());
			Assert.True(Phone.Tap("NoVideoOkButton"));
			Assert.DoesNotContain("No video", Popup());
			Assert.Empty(Server.Sent("AdvertReward"));

			// With a video offered, the 75 health comes only from the AdvertReward answer.
			FyberPlugin.Fyber.StandIn.OfferVideo();
			Server.SetAnswer("AdvertReward", "{\"scriptData\": {\"PlayerHealthData\": {\"CurrentHealth\": 75, \"LastUpdateTime\": 0}}}");
			Assert.True(Phone.Tap("VideoButton"));
			Assert.True(Player.RunUntil(() => account.PlayerHealth.UpdatedCurrentHealth == 75, 5f));
			Assert.Equal("stand-in-session", Server.Sent("AdvertReward").Single().GetString("SessionId"));
		}

		[Fact]
		public void TheCarSelectOpensThePopupOverItForTheSelectedCarTooDamagedForTheRace()
		{
			BootToRaceInfo(5);
			Assert.True(Phone.Tap("ChooseCarButton"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("[Slot0]"), 5f));
			Assert.Contains("[Slot0] \"Hawk\" \"Selected\" \"Low health\"\n", Phone.Screen());

			Assert.True(Phone.Tap("Slot0"));
			Assert.True(Player.RunUntil(() => Popup().Contains("[CloseButton] \"Close\""), 5f));
			Assert.StartsWith("== UI_Popup_CarHealth ==\n  \"Car health\"\n  \"5/100\"\n", Popup());
			Assert.True(Phone.Tap("CloseButton"));
			// Closing the popup returns to the car select, which is still open.
			Assert.True(Player.RunUntil(() => Popup() == "" && Phone.Screen().Contains("[Slot0] \"Hawk\" \"Selected\" \"Low health\"\n  [Slot1]"), 5f));
		}

		[Fact]
		public void HealthComesBackAPointEveryRegenerationTimeUpToFullButNotOverAnOvercharge()
		{
			DiContainer container = BootDamaged(98);
			PlayerHealth health = container.Resolve<UserAccount>().PlayerHealth;
			Assert.Equal(36f, health.HealthRegenTime);
			Assert.Equal(98, health.UpdatedCurrentHealth);

			// the moment a point comes back, the last is 36 seconds away
			Assert.True(Player.RunUntil(() => health.UpdatedCurrentHealth == 99, 37f));
			Assert.Equal(36, health.SecondsUntilFullHealthReached);
			Player.Run(35f);
			Assert.Equal(99, health.UpdatedCurrentHealth);
			// 35 + 1.5 = 36.5 seconds, past the 36 needed.
			Player.Run(1.5f);
			Assert.Equal(100, health.UpdatedCurrentHealth);
			Assert.True(health.SecondsUntilFullHealthReached <= 0);
			// Regeneration stops at 100.
			Player.Run(100f);
			Assert.Equal(100, health.UpdatedCurrentHealth);
			Assert.Contains("\"100/100\"", Game.Canvas("UI_Topbar"));

			// an overcharge stays as bought: it neither regenerates nor wears off with time
			OpenFromTopBar();
			BuyConfirmed("OverchargeButton", "Overcharge your car to 150 health for 10 gold?");
			Assert.True(Player.RunUntil(() => health.UpdatedCurrentHealth == 150, 5f));
			Player.Run(100f);
			Assert.Equal(150, health.UpdatedCurrentHealth);
			Assert.True(health.HasOverdrive);
		}

		[Fact]
		public void AnOverchargeForGoldIsAsAnsweredAndARefusedOneLeavesTheAccountAndThePopupAsTheyWere()
		{
			DiContainer container = BootDamaged(60);
			UserAccount account = container.Resolve<UserAccount>();
			OpenFromTopBar();

			// refused by the server: nothing changes, the popup takes touches again
			Server.SetAnswer("BuyHealthOverdrive", "{\"error\": {\"locaId\": \"SERVER_ERROR_MESSAGE\"}}");
			BuyConfirmed("OverchargeButton", "Overcharge your car to 150 health for 10 gold?");
			Assert.True(Player.RunUntil(() => Server.Sent("BuyHealthOverdrive").Count == 1, 5f));
			Player.Run(1f);
			Assert.Equal(60, account.PlayerHealth.UpdatedCurrentHealth);
			Assert.Equal(20, account.Currency.HardCurrency);
			// After the refusal no button stays disabled, so the popup takes touches again.
			Assert.DoesNotContain("(not interactable)", Popup());

			// answered: 150 health for 10 gold, with the car's weight class sent
			Server.SetAnswer("BuyHealthOverdrive", Game.Answer("Events", "BuyHealthOverdrive"));
			BuyConfirmed("OverchargeButton", "Overcharge your car to 150 health for 10 gold?");
			Assert.True(Player.RunUntil(() => account.Currency.HardCurrency == 10, 5f));
			// Last is used because the refused request is also among those sent.
			GameSparks.Core.GSData sent = Server.Sent("BuyHealthOverdrive").Last();
			// Light is the Hawk's weight class.
			Assert.Equal(new[] { "Light", "stand-in-session" }, new[] { "WeightClass", "SessionId" }.Select(sent.GetString));
			Assert.Equal(150, account.PlayerHealth.UpdatedCurrentHealth);
			Assert.True(Player.RunUntil(() => Popup().Contains("\"150/100\""), 60f));
			Assert.Contains("\"150/100\"", Game.Canvas("UI_Topbar"));
			Assert.Contains("[GoldButton] \"10\"", Game.Canvas("UI_Topbar"));
		}

		[Fact]
		public void WithoutTheGoldTheRepairLeadsToTheShopsGoldAndWithoutTheMaterialsTheInstantRepairIsNotSent()
		{
			// 3 gold is below the 5 the repair costs, and there are no materials for the instant
			// repair.
			DiContainer container = BootDamaged(40, gold: 3);
			UserAccount account = container.Resolve<UserAccount>();
			OpenFromTopBar();

			// Without materials, the instant repair sends nothing and only plays the invalid
			// sound.
			Assert.True(Phone.Tap("InstantRepairButton"));
			Player.Run(1f);
			Assert.Empty(Server.Sent("InstantRepair"));
			Assert.Equal(AudioItems.UI_Invalid.ToString(), Happy.AudioToolkit.AudioController.StandIn.Played.Last());

			Assert.True(Phone.Tap("StandardRepairButton"));
			Player.Frame();
			// The shortage replaces the confirmation, so no gold purchase can be confirmed.
			Assert.Contains("  \"Not enough gold\"\n  \"You do not have enough gold for this.\"\n  [ShopButton] \"Shop\"\n", Popup());
			Assert.DoesNotContain("[ConfirmButton]", Popup());
			Assert.True(Phone.Tap("ShopButton"));
			IGameStateMachine<MenuStateId> menu = container.Resolve<IGameStateMachine<MenuStateId>>();
			// The shop is reached with the popup closed and its gold category chosen to jump to.
			Assert.True(Player.RunUntil(() => menu.CurrentStateId == MenuStateId.Shop && !menu.IsInTransition, 10f));
			Assert.Equal("", Popup());
			Assert.Equal(ShopCategories.Gold, account.ShopCategoryToJumpTo);
			Assert.Empty(Server.Sent("BuyStandardRepair"));
			Assert.Equal(40, account.PlayerHealth.UpdatedCurrentHealth);
		}

		[Fact]
		public void TheInstantRepairSpendsTheZonesRepairMaterialAsAnswered()
		{
			// Materials are given by int id. The amount left afterwards is the answer's 1, and the
			// gold stays 20.
			DiContainer container = BootDamaged(40, materials: "{\"1\": 3}");
			UserAccount account = container.Resolve<UserAccount>();
			Server.SetAnswer("InstantRepair", "{\"scriptData\": {\"Materials\": {\"Material1Common\": {\"Id\": \"Material1Common\", \"Amount\": 1}},"
				+ " \"PlayerHealthData\": {\"CurrentHealth\": 100, \"LastUpdateTime\": 0}}}");
			OpenFromTopBar();

			Assert.True(Phone.Tap("InstantRepairButton"));
			Assert.True(Player.RunUntil(() => account.PlayerHealth.UpdatedCurrentHealth == 100, 5f));
			Assert.Equal("Light", Server.Sent("InstantRepair").Single().GetString("WeightClass"));
			Assert.Equal(1, account.Materials["Material1Common"].Amount);
			Assert.Equal(20, account.Currency.HardCurrency);
		}
	}
}
