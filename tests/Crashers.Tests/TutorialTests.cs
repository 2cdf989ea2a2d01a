using System.Linq;
using Crashers.GameStates;
using Crashers.GameStates.Menu;
using GameSparks.StandIn;
using Happy.Messages;
using Happy.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	// The tutorials: the boot scene's FractionEntryPoint tree loads, from the balance data's entry points, the tutorial
	// for the state that is ready; the tutorial's tree runs on the player's taps on the story overlay.
	public class TutorialTests : System.IDisposable
	{
		/// <summary>
		/// Follows the path under the overlay. It throws if the line is not there, so call it only
		/// once the line is on screen.
		/// </summary>
		static string Line(string side)
		{
			return GameObject.Find("UI_StoryOverlay/" + side + "/Line").GetComponent<UnityEngine.UI.Text>().text;
		}

		/// <summary>
		/// Looks through every PersistentUnlock sent so far in the test, not just the latest.
		/// </summary>
		static bool SentUnlock(string unlockId)
		{
			return Server.Sent("PersistentUnlock").Any(request => request.GetString("UnlockID") == unlockId);
		}

		// A new player, in the mentor's car: HideoutFirst, the first race and its lessons, then HideoutSecond to the car dealer,
		// where CarDealerIntro has the first car bought and starts the first lightweight race.
		[Fact]
		public void ANewPlayersFirstHideoutTutorialRaceAndCarDealerTutorialLeadToTheFirstLightweightRace()
		{
			DiContainer container = Game.BootToNamePrompt();
			Assert.True(Phone.Type("PlayerNameInputField", "Max"));
			Assert.True(Phone.Tap("OkButton"));

			// the hideout is ready: the entry point (ShowCarAllowed still locked) starts HideoutFirst
			Assert.True(Player.RunUntil(() => GameObject.Find("UI_StoryOverlay/Right/Line") != null, 30f));
			// Taps from here on assume each line is on screen at once; the waits are only for
			// loading and races.
			Assert.True(TutorialEntry.IsTheTutorialRunning("HideoutFirst"));
			Assert.Equal("So you're the new driver. In this town, whoever crashes hardest rules the streets.", Line("Right"));
			Assert.False(GameObject.Find("UI_Hideout_Overview").GetComponent<CanvasGroup>().interactable);
			// LightMainUnlocked goes out as soon as HideoutFirst starts, before any tap.
			Assert.True(SentUnlock("LightMainUnlocked"));

			Assert.True(Phone.Tap("StoryContinue"));
			Assert.Equal("Cleaver will show you how it works. Don't let me down.", Line("Right"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.Equal("Welcome to the hideout, kid. This is where your cars live.", Line("Left"));
			// Two taps: the line in between is not checked.
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.Equal("Here she is. Take her out and show the boss what you can do.", Line("Left"));
			Assert.True(SentUnlock("ShowCarAllowed"));
			// A second passes before the last tap, then half a second for the tree to end and
			// unload.
			Player.Run(1f);
			Assert.True(Phone.Tap("StoryContinue"));
			Player.Run(0.5f);

			// the tree has ended: the tutorial is unloaded and its race is selected
			Assert.False(TutorialEntry.IsAnyTutorialRunning());
			Assert.Null(GameObject.Find("HideoutFirst"));
			// Single: the tutorial race is selected exactly once.
			Assert.Equal("Middle_Tutorial", Server.Sent("SelectRace").Single().GetString("RaceId"));
			IUnlockSystem<UnlockId> unlocks = container.Resolve<IUnlockSystem<UnlockId>>();
			Assert.True(unlocks.IsUnlocked(UnlockId.ShowCarAllowed));

			// the race in the mentor's car, played well through RaceIntro's lessons; its result leads back to the hideout
			var race = new RaceRun(container);
			Assert.Equal("TutorialCar", race.Account.CurrentCarId);
			// The tap is the condition, so it is retried each frame until the button exists and
			// takes it.
			Assert.True(Player.RunUntil(() => Phone.Tap("SkipButton"), 10f));
			Assert.True(Player.RunUntil(() => Phone.Tap("StoryContinue"), 10f));
			race.Launch();
			// Four shifts, each at its marker, then the race stops for the lesson on the screen.
			for (int shift = 0; shift < 4; shift++)
				race.ShiftAtTheNextMarker();
			Assert.True(Player.RunUntil(() => Line("Left") == "Hold on. Let me show you what's up there on your screen.", 5f));
			// Ten lines, half a second each for the next one to appear.
			for (int tap = 0; tap < 10; tap++)
			{
				Assert.True(Phone.Tap("StoryContinue"));
				Player.Run(0.5f);
			}
			race.ShiftAtTheNextMarker();
			Assert.True(Player.RunUntil(() => Game.OnScreen("\"Not bad for a beginner. You won your first crash.\""), 10f));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Player.RunUntil(() => race.At(RaceStateId.Result) && Phone.Tap("Continue"), 30f));

			// HideoutSecond: the mentor takes his car back and leads to the dealer, where CarDealerIntro waits for a car bought
			Assert.True(Player.RunUntil(() => TutorialEntry.IsTheTutorialRunning("HideoutSecond") && Game.OnScreen("[StoryContinue]"), 30f));
			Assert.Equal("Good crash, kid. But that was my car, and I want it back.", Line("Left"));
			Assert.True(unlocks.IsUnlocked(UnlockId.FirstRaceTutorialFinished));
			// Only the mentor's car is owned when HideoutSecond starts.
			Assert.Equal(new[] { "TutorialCar" }, race.Account.OwnedCars.Keys);
			for (int tap = 0; tap < 4; tap++)
				Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Player.RunUntil(() => TutorialEntry.IsTheTutorialRunning("CarDealerIntro") && Game.Interactable("UI_CarDealer"), 30f));
			// The Hawk costs 0 cash here, and its gold button cannot be tapped.
			Assert.Contains("  \"Hawk\"\n  [SoftCurrencyPurchaseButton] \"0\"\n  [HardCurrencyPurchaseButton] \"0\" (not interactable)\n", Game.Canvas("UI_CarDealer"));

			// the Hawk bought: the mentor's lines, then the first lightweight race in it
			Assert.True(Phone.Tap("SoftCurrencyPurchaseButton"));
			Assert.True(Player.RunUntil(() => Game.OnScreen("\"Another Hawk? Well, you know how she handles.\""), 5f));
			Assert.Equal("Hawk", race.Account.CurrentCarId);
			// FirstInstall is locked once the first car is bought.
			Assert.False(unlocks.IsUnlocked(UnlockId.FirstInstall));
			Assert.True(SentUnlock("BuyCarTutorialFinished"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.Equal("Rusty rules the lightweight streets. Go and crash him off his throne.", Line("Left"));
			Assert.True(Phone.Tap("StoryContinue"));
			// Constructing the run starts the next race; Last because SelectRace was sent before.
			new RaceRun(container);
			Assert.Equal("Light_Main1", Server.Sent("SelectRace").Last().GetString("RaceId"));
			Assert.False(TutorialEntry.IsAnyTutorialRunning());
		}

		// The hideout's and the daily bonus's tutorials: a returning player with these unlocks (and a daily bonus to claim)
		// is in the hideout; the other screens' tutorials are left out of the entry points, so that these run alone.
		static DiContainer BootToHideout(string unlocks, bool bonusDue = false)
		{
			// This helper adds the comma itself, so unlocks starts with no comma (unlike the
			// shop's helper). Replace does nothing if the text differs.
			return Game.BootToHideout(details => details.Replace("\"Unlocks\": [\"PlayerNameSet\"]", "\"Unlocks\": [\"PlayerNameSet\", " + unlocks + "]"), () =>
			{
				JObject balance = JObject.Parse(Game.Answer("Events", "GetBalanceData"));
				// ToList copies the properties first, since removing them from the object while
				// enumerating its live properties is not allowed.
				foreach (JProperty entryPoint in ((JObject)balance["scriptData"]["TutorialEntryPoint"]).Properties().ToList())
					if (entryPoint.Name != "OnHideoutStateIsReady" && entryPoint.Name != "OnDailyBonusIsReady")
						entryPoint.Remove();
				Server.SetAnswer("GetBalanceData", balance.ToString());
				// CanClaim true is what makes a daily bonus claimable, so the OnDailyBonusIsReady
				// entry point has something to fire on.
				if (bonusDue)
					Server.SetAnswer("DailyBonusUpdate", Game.Answer("Events", "DailyBonusUpdate").Replace("\"CanClaim\": false", "\"CanClaim\": true"));
			});
		}

		// The hideout keeps the daily bonus across games (DailyTests' reset): each test starts, and leaves, a new one.
		public TutorialTests()
		{
			// The reset comes before, so an earlier test's bonus does not carry in, and again in
			// Dispose, so this one's does not carry out.
			new DailyTests().Dispose();
		}

		public void Dispose()
		{
			new DailyTests().Dispose();
		}

		static bool InTheDarkWeb(DiContainer container)
		{
			// Both the dark web root state and the transition over, before anything is tapped.
			return MenuStateId.DarkWeb.Equals(Game.RootState(container)) && !Game.Menu(container).IsInTransition;
		}

		static float ArrowAlpha(string button)
		{
			// 1 means the arrow is shown, 0 hidden.
			return GameObject.Find("UI_Hideout_Overview/" + button + "/HighlightArrow").GetComponent<UnityEngine.UI.Graphic>().color.a;
		}

		[Fact]
		public void TheDarkWebsIntroAndThenItsSponsorsLeadFromTheLockedHideoutToTheDarkWebAndEndWithTheScreensUsable()
		{
			// DarkwebIntroDone is absent, so the dark web's intro (HideoutFourth) comes before the
			// sponsors' one despite SponsorShopIntroStarted.
			DiContainer container = BootToHideout("\"ShowCarAllowed\", \"UpgradeTutorialDone\", \"DarkwebUnlocked\", \"SponsorShopIntroStarted\"");
			IUnlockSystem<UnlockId> unlocks = container.Resolve<IUnlockSystem<UnlockId>>();

			// the dark web unlocked: its intro talks over the locked hideout, then only the dark web's button is left,
			// highlighted, its arrow shown, the top bar taken
			Assert.True(Player.RunUntil(() => Game.OnScreen("\"There is a place where you get what no shop sells. Ever heard of the dark web?\""), 10f));
			Assert.False(Game.Interactable("UI_Hideout_Overview"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.Contains("\"Tap the dark web!\"", Game.Canvas("UI_StoryOverlay"));
			Assert.Contains("[RaceButton] \"Race\" (not interactable)\n  [UpgradeButton] \"Upgrade\" (not interactable)\n"
				+ "  [CarDealerButton] \"Car dealer\" (not interactable)\n  [DarkwebButton] \"Dark web\"\n", Game.Canvas("UI_Hideout_Overview"));
			Assert.True(GameObject.Find("DarkwebButton").GetComponent<HappyButton>().IsHighlighted);
			Assert.Equal(1f, ArrowAlpha("DarkwebButton"));
			Assert.False(Game.Interactable("UI_Topbar"));

			// the dark web entered: the intro ends (its screen gone), the top bar is back
			Assert.True(Phone.Tap("DarkwebButton"));
			// HideoutFourth is gone by the time the dark web is reached.
			Assert.True(Player.RunUntil(() => InTheDarkWeb(container) && GameObject.Find("HideoutFourth") == null, 10f));
			Assert.True(Game.Interactable("UI_Topbar"));
			Assert.DoesNotContain("UI_StoryOverlay", Phone.Screen());

			// the dark web's own intro done (its tutorial's unlock), back in the hideout: not again, the sponsors' intro
			// instead, which takes the top bar and leads to the dark web too
			unlocks.SetUnlockState(UnlockId.DarkwebIntroDone, UnlockState.UnlockedOld);
			// The unlock was set on the phone's unlock system only, as UnlockedOld, with no server
			// answer involved.
			Assert.True(Phone.Tap("BackButton"));
			Assert.True(HideoutTests.Reach(container, HideoutStateId.Overview));
			Assert.True(Player.RunUntil(() => Game.OnScreen("\"A sponsor pays a bonus on every crash. The dark web has a few who don't ask questions.\""), 10f));
			Assert.True(TutorialEntry.IsTheTutorialRunning("CarDealerSponsorTutorial"));
			Assert.Null(GameObject.Find("HideoutFourth"));
			Assert.False(Game.Interactable("UI_Topbar"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.DoesNotContain("[StoryContinue]", Game.Canvas("UI_StoryOverlay"));
			Assert.Equal(1f, ArrowAlpha("DarkwebButton"));
			Assert.True(Phone.Tap("DarkwebButton"));
			Assert.True(Player.RunUntil(() => InTheDarkWeb(container) && !TutorialEntry.IsAnyTutorialRunning(), 10f));
			Assert.True(Game.Interactable("UI_Topbar"));
			Assert.Contains("[CurrencyButton] \"500\"\n", Game.Canvas("UI_Topbar"));

			// a sponsor bought (the sponsors' intro done): the hideout has no tutorial, and its screen is usable
			unlocks.SetUnlockState(UnlockId.SponsorShopIntroDone, UnlockState.UnlockedOld);
			// SponsorShopIntroDone is also set just before this, on the phone's unlock system
			// only.
			Assert.True(Phone.Tap("BackButton"));
			Assert.True(Player.RunUntil(() => Game.At(container, HideoutStateId.Overview) && Game.Interactable("UI_Hideout_Overview"), 10f));
			// A second for any tutorial that would load, before asserting there is none.
			Player.Run(1f);
			Assert.False(TutorialEntry.IsAnyTutorialRunning());
			Assert.Null(GameObject.Find("CarDealerSponsorTutorial"));
			Assert.Contains("[DarkwebButton] \"Dark web\"\n", Game.Canvas("UI_Hideout_Overview"));
			// With no tutorial left the arrow is hidden again.
			Assert.Equal(0f, ArrowAlpha("DarkwebButton"));
			Assert.True(Game.Interactable("UI_Topbar"));
		}

		// Which of the hideout's and the daily bonus's tutorials loads for the account's unlocks (its first words on the
		// story overlay): each at its moment, one at a time (the daily bonus's waits while another runs or the dark web's
		// intro, which does not take its turn, is due), none for a player past them.
		[Theory]
		[InlineData("\"FirstInstall\", \"ShowCarAllowed\", \"FirstRaceTutorialFinished\"", false, "HideoutSecond", "Good crash, kid. But that was my car, and I want it back.")]
		[InlineData("\"ShowCarAllowed\", \"FirstRaceTutorialFinished\", \"IntroTutorialReward\"", false, "HideoutTutorialHighlight", "")]
		[InlineData("\"ShowCarAllowed\", \"IntroTutorialReward\", \"SecondRaceWon\"", false, "HideoutThird", "You crushed him! Now put your winnings into your car.")]
		[InlineData("\"ShowCarAllowed\", \"IntroTutorialReward\", \"SecondRaceLost\"", false, "HideoutThird", "He was too strong for you. Make your car stronger before the next crash.")]
		[InlineData("\"ShowCarAllowed\", \"UpgradeTutorialDone\", \"DarkwebUnlocked\"", true, "HideoutFourth", "There is a place where you get what no shop sells. Ever heard of the dark web?")]
		[InlineData("\"ShowCarAllowed\", \"UpgradeTutorialDone\", \"DarkwebUnlocked\", \"DarkwebIntroDone\", \"ShowMaterials\"", true, "HideoutFifth", "Tap Upgrade to put your materials to work!")]
		[InlineData("\"ShowCarAllowed\", \"UpgradeTutorialDone\", \"DarkwebUnlocked\", \"DarkwebIntroDone\", \"SponsorShopIntroStarted\"", false, "CarDealerSponsorTutorial", "A sponsor pays a bonus on every crash. The dark web has a few who don't ask questions.")]
		[InlineData("\"ShowCarAllowed\", \"UpgradeTutorialDone\"", true, "HideoutDailyBonus", "Come back every day: the more days in a row, the bigger the bonus.")]
		[InlineData("\"ShowCarAllowed\", \"UpgradeTutorialDone\", \"DarkwebUnlocked\", \"DarkwebIntroDone\", \"DailyBonusIntroDone\"", true, "", "")]
		public void TheUnlocksDecideWhichTutorialLoadsOverTheHideout(string unlocks, bool bonusDue, string tutorial, string firstWords)
		{
			// Empty firstWords means no line is expected, so only the claim button (when a bonus
			// is due) is waited for.
			BootToHideout(unlocks, bonusDue);
			Assert.True(Player.RunUntil(() => (firstWords == "" || Game.OnScreen("\"" + firstWords + "\""))
				&& (!bonusDue || Game.OnScreen("[ClaimButton]")), 10f));
			// Another second, so a tutorial that loads late would be caught.
			Player.Run(1f);

			// Exactly one of these objects exists, the expected one, or none when tutorial is
			// empty. HideoutUILocks is never expected by these cases.
			foreach (string name in new[] { "HideoutFirst", "HideoutSecond", "HideoutTutorialHighlight", "HideoutThird", "HideoutFourth", "HideoutFifth",
				"CarDealerSponsorTutorial", "HideoutUILocks", "HideoutDailyBonus" })
				Assert.True((GameObject.Find(name) != null) == (name == tutorial), name);
			// Only HideoutTutorialHighlight highlights the race button. It shows no line, so its
			// firstWords is empty.
			Assert.Equal(tutorial == "HideoutTutorialHighlight", GameObject.Find("RaceButton").GetComponent<HappyButton>().IsHighlighted);
			// The overlay's text is empty exactly when no first words are expected.
			Assert.Equal(firstWords == "", Game.Canvas("UI_StoryOverlay") == "");
			// Showing the daily bonus's tutorial does not send its unlock.
			Assert.DoesNotContain(Server.Sent("PersistentUnlock"), request => request.GetString("UnlockID") == "DailyBonusIntroDone");
		}

		[Fact]
		public void TheDarkWebIntroLocksTheDarkWebLeadsThroughItsFreePowerUpAndSponsorAndGivesTheTopBarBackNotToRunAgain()
		{
			// DarkwebUnlocked brings HideoutFourth first; its one tap leads on to the dark web
			// button.
			UserAccount account = Game.BootToHideout(details => Game.PastTheTutorials(details, ", \"DarkwebUnlocked\"")).Resolve<UserAccount>();
			// the hideout's lead to the dark web (HideoutFourth) first
			Assert.True(Player.RunUntil(() => Game.OnScreen("[StoryContinue]"), 10f));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Phone.Tap("DarkwebButton"));

			// the dark web is ready: DarkwebIntro (DarkwebIntroDone still locked) takes the screen and the top bar
			Assert.True(Player.RunUntil(() => TutorialEntry.IsTheTutorialRunning("DarkwebIntro")
				&& Game.OnScreen("\"Welcome to the dark web, kid. Anything a driver needs, no questions asked.\""), 30f));
			Assert.False(Game.Interactable("UI_DarkWeb"));
			Assert.False(Game.Interactable("UI_Topbar"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Phone.Tap("StoryContinue"));

			// the power-ups: a scroll down the page, then its free power-up
			Assert.True(Phone.Swipe("down"));
			// Only after the swipe down is the free power-up the BuyWithGold that gets tapped.
			Assert.True(Phone.Tap("BuyWithGold"));
			Assert.True(Player.RunUntil(() => Line("Left") == "That one's on the house. Equip it, and your rival won't know what hit him.", 5f));
			Assert.Equal("Armadildo", Server.Sent("BuyPowerUp").Single().GetString("PowerUpId"));
			// The power-up is free: gold stays 20.
			Assert.Equal(20, account.Currency.HardCurrency);
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Phone.Tap("StoryContinue"));

			// the sponsors: the free one
			Assert.Contains("  \"Pipsqueak Investments Inc.\"\n  \"25% more cash from every race.\"\n  \"3h 0m 0s\"\n  [BuyWithGold]", Game.Canvas("UI_DarkWeb"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Phone.Tap("BuyWithGold"));
			Assert.True(Player.RunUntil(() => Line("Left") == "Your first sponsor. Win races and they'll keep the cash coming.", 5f));
			Assert.True(Phone.Tap("StoryContinue"));
			// The unlock goes out before the last line, not on the way back.
			Assert.True(SentUnlock("DarkwebIntroDone"));
			Assert.True(Phone.Tap("StoryContinue"));

			// only the way back is left, and it ends the tree: the tutorial unloaded, the top bar whole again
			Assert.Contains("  [BackButton] \"Back\"\n  \"100/100\"\n  [HealthPlusButton] \"+\" (not interactable)\n  \"1\"\n"
				+ "  [CurrencyButton] \"500\" (not interactable)\n", Game.Canvas("UI_Topbar"));
			// While the tree runs, the top bar has Back instead of Options, cash cannot be tapped,
			// and there is no gold button.
			Assert.True(Phone.Tap("BackButton"));
			Assert.True(Player.RunUntil(() => Game.Interactable("UI_Hideout_Overview"), 10f));
			Assert.False(TutorialEntry.IsAnyTutorialRunning());
			Assert.Null(GameObject.Find("DarkwebIntro"));
			Assert.Contains("  [OptionsButton] \"Options\"\n  \"100/100\"\n  [HealthPlusButton] \"+\" (not interactable)\n  \"1\"\n"
				+ "  [CurrencyButton] \"500\"\n  [GoldButton] \"20\"\n", Game.Canvas("UI_Topbar"));

			// the dark web again: no tutorial
			Assert.True(Phone.Tap("DarkwebButton"));
			Assert.True(Player.RunUntil(() => Game.Interactable("UI_DarkWeb"), 10f));
			// A second for a tutorial that would load, before asserting there is none.
			Player.Run(1f);
			Assert.False(TutorialEntry.IsAnyTutorialRunning());
			Assert.True(Game.Interactable("UI_Topbar"));
		}

		static bool Interactable(string name)
		{
			// IsInteractable also honours the CanvasGroups above the object, so a screen locked by
			// a tutorial reads false.
			return GameObject.Find(name).GetComponent<UnityEngine.UI.Selectable>().IsInteractable();
		}

		[Fact]
		public void TheDealersBuyCarReminderAndTheFirstUpgradeTutorialRunOnTheirScreensLockAndUnlockThemAndEndWithTheirUnlocks()
		{
			// a player sent to the dealer by the zone map's reminder, who has not upgraded yet
			DiContainer container = Game.BootToHideout(json =>
			{
				JObject answer = JObject.Parse(HideoutTests.Account(3000)(json));
				// The unlock list is replaced whole, not appended to: these five only, so no
				// upgrade unlock.
				answer["scriptData"]["UserAccount"]["Unlocks"] = new JArray("PlayerNameSet", "ShowCarAllowed", "GarageUnlocked", "GarageIntroDone", "ZoneBuyCarReminderZoneDone");
				return answer.ToString();
			});
			Assert.True(Phone.Tap("CarDealerButton"));
			Assert.True(Player.RunUntil(() => GameObject.Find("UI_StoryOverlay/Left/Line") != null, 10f));
			Assert.True(TutorialEntry.IsTheTutorialRunning("DealerBuyCarReminder"));
			Assert.Equal("This is the dealer, kid. The lightweight cars are over here.", Line("Left"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.Equal("Buy a second car and you can pick the right one for each race.", Line("Left"));
			Assert.True(Phone.Tap("StoryContinue"));
			// Half a second for the tree to end before its unlock is checked.
			Player.Run(0.5f);
			Assert.True(SentUnlock("ZoneBuyCarReminderDone"));
			Assert.False(TutorialEntry.IsAnyTutorialRunning());

			// the upgrades: the screen locked but for the power slot, then the purchase button
			Assert.True(Phone.Tap("UpgradeButton"));
			Assert.True(Player.RunUntil(() => TutorialEntry.IsTheTutorialRunning("CarUpgradeIntro") && GameObject.Find("UI_StoryOverlay/Left/Line") != null, 10f));
			Assert.Equal("This is where your car gets stronger. Let's start with her engine.", Line("Left"));
			Assert.False(Interactable("Power"));
			Assert.False(Interactable("UI_Topbar/BackButton"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Interactable("Power"));
			Assert.False(Interactable("Armor"));
			// The description stays hidden while the tutorial limits the screen to the power slot.
			Assert.Null(GameObject.Find("UI_Hideout_Upgrade/Info/Description"));
			Assert.True(Phone.Tap("Power"));
			Assert.True(Interactable("PurchaseButton"));
			// The purchase button's arrow is shown once the slot is picked.
			Assert.Equal(1f, GameObject.Find("PurchaseButton/HighlightArrow").GetComponent<UnityEngine.UI.Graphic>().color.a);
			Assert.True(Phone.Tap("PurchaseButton"));
			Assert.True(Player.RunUntil(() => Line("Left") == "Feel that? More power, harder crashes.", 5f));
			Assert.True(SentUnlock("UpgradeTutorialDone"));
			Assert.True(Phone.Tap("StoryContinue"));
			Player.Run(0.5f);

			// ended: unloaded, the screen and its way back usable; neither runs again
			Assert.False(TutorialEntry.IsAnyTutorialRunning());
			Assert.Null(GameObject.Find("CarUpgradeIntro"));
			Assert.True(Interactable("Armor"));
			Assert.True(Interactable("UI_Topbar/BackButton"));
			Assert.True(Phone.Tap("BackButton"));
			Assert.True(HideoutTests.Reach(container, HideoutStateId.CarDealer));
			Player.Run(1f);
			Assert.True(Phone.Tap("UpgradeButton"));
			Assert.True(HideoutTests.Reach(container, HideoutStateId.Upgrade));
			Player.Run(1f);
			Assert.False(TutorialEntry.IsAnyTutorialRunning());
			// On the second visit no overlay exists at all.
			Assert.Null(GameObject.Find("UI_StoryOverlay"));
		}

		// A returning player's first race with pedestrians (PedestriansUnlocked, the intro not done) and the dark web unlocked:
		// RacePedestrianIntro stops the race before the first pedestrian, shows its lane, takes the gear shift away until the
		// player has steered into it and run it over, sends PedestrianIntroDone at the crash; on the result screen
		// DarkwebResultsIntro locks it but for Continue, which it points at; neither runs again.
		[Fact]
		public void ThePedestrianIntroStopsTheRaceForTheFirstPedestrianAndTheDarkWebsIntroLeadsOnFromItsResult()
		{
			// The first Replace adds the name; the second replaces the whole unlock list, dropping
			// FirstInstall.
			string account = Game.ReturningAccount().Replace("\"Currency\": {", "\"PlayerName\": \"Max\", \"Currency\": {")
				.Replace("\"Unlocks\": [\"FirstInstall\"]", "\"Unlocks\": [\"PlayerNameSet\", \"ShowCarAllowed\", \"FirstRaceTutorialFinished\", \"SecondRaceWon\", \"ThirdCrash\", "
				+ "\"UpgradeTutorialDone\", \"ResultsUpgradeReminderDone\", \"PedestriansUnlocked\", \"DarkwebUnlocked\", \"DarkwebIntroDone\"]");
			var run = new RaceRun(account: account);
			var hits = new System.Collections.Generic.List<InteractableHitTiming>();
			run.Hub.Subscribe<InteractableHitMessage>(msg => hits.Add(msg.HitTiming));
			HappyButton gearShift = GameObject.Find("BTN_GearShift").GetComponent<HappyButton>();

			Assert.True(Player.RunUntil(() => Game.OnScreen("See the folks on the street?"), 20f));
			Assert.True(TutorialEntry.IsTheTutorialRunning("RacePedestrianIntro"));
			Assert.True(Phone.Tap("StoryContinue"));
			run.Launch();
			// A timeScale of 0 is the race stopped by the tutorial, within 3 s of launch.
			Assert.True(Player.RunUntil(() => Time.timeScale == 0f, 3f));
			Assert.Equal("There's one coming up in the left lane.", Line("Left"));
			Assert.False(gearShift.interactable);
			Assert.True(Phone.Tap("StoryContinue"));
			// A tenth of a second on, the race is still stopped: the steer prompt waits for the
			// tap.
			Player.Run(0.1f);
			Assert.True(Game.OnScreen("\"Steer left!\""));
			Assert.Equal(0f, Time.timeScale);

			// steered into its lane the race goes on, runs it over, and stops again for the mentor
			Assert.True(Phone.Tap("BTN_SteerLeft"));
			// Steering starts the race again in the same frame.
			Assert.Equal(1f, Time.timeScale);
			Assert.True(Player.RunUntil(() => Time.timeScale == 0f, 3f));
			// The first hit is timed Perfect.
			Assert.Equal(InteractableHitTiming.Perfect, hits.First());
			Assert.Equal("Splat! Every one you hit adds to your impact force.", Line("Left"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Phone.Tap("StoryContinue"));
			Player.Run(0.1f);
			Assert.Equal(1f, Time.timeScale);
			Assert.True(gearShift.interactable);
			Assert.True(Player.RunUntil(() => run.At(RaceStateId.Crash), 20f));
			Assert.True(Player.RunUntil(() => SentUnlock("PedestrianIntroDone"), 5f));
			Assert.Null(GameObject.Find("RacePedestrianIntro"));

			// the result: the race's trees have ended with the race (the race counter too), the intro of the dark web runs
			Assert.True(Player.RunUntil(() => run.At(RaceStateId.Result) && Game.OnScreen("want to do business with you"), 40f));
			// The race counter's tree has gone with the race.
			Assert.Null(GameObject.Find("RaceCounter"));
			Assert.True(SentUnlock("DarkwebResultsIntroDone"));
			// Continue cannot be tapped until the line is tapped on.
			Assert.Contains("[Continue] \"Continue\" (not interactable)", Game.Canvas("UI_Victory"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.Contains("[Continue] \"Continue\"\n", Game.Canvas("UI_Victory"));
			Assert.Contains("[ToUpgrades] \"Upgrade\" (not interactable)", Game.Canvas("UI_Victory"));
			Assert.True(GameObject.Find("UI_Victory/BottomBar/Continue").GetComponent<HappyButton>().IsHighlighted);
			Assert.Equal(1f, GameObject.Find("UI_Victory/BottomBar/Continue/HighlightArrow").GetComponent<UnityEngine.UI.Graphic>().color.a);
			Assert.True(Phone.Tap("Continue"));
			Assert.True(Player.RunUntil(() => Game.RootState(run.Container).Equals(Crashers.GameStates.Menu.ZonemapStateId.ZoneSelect), 20f));
			Assert.Null(GameObject.Find("DarkwebResultsIntro"));
			Assert.False(TutorialEntry.IsAnyTutorialRunning());

			// the next race: the pedestrian intro does not start again
			run.Hub.Publish(new RaceStateEnteredMessage(this, "State://Race"));
			// RaceStateEnteredMessage, as a race start sends it. The intro's unlock keeps it from
			// loading again.
			Player.Run(1f);
			Assert.Null(GameObject.Find("RacePedestrianIntro"));
		}

		// A player past the hideout's first tutorial opens the zone map: ZonemapFirst talks over the locked map, highlights
		// it, sends its unlock and gives the map back; the next visit brings the zone map's next tutorial instead.
		[Fact]
		public void TheZoneMapsFirstTutorialRunsOverTheLockedMapAndGivesItBackThenTheNextVisitBringsTheNextOne()
		{
			Game.BootToHideout(details => Game.PastTheTutorials(details, ", \"LightMainUnlocked\""));
			UnityEngine.UI.Text floating = null;
			Assert.True(Phone.Tap("RaceButton"));
			// The assignment inside the condition keeps the found Text. The ?. handles the overlay
			// not yet being there.
			Assert.True(Player.RunUntil(() => (floating = GameObject.Find("UI_StoryOverlay/FloatingContinueCallToAction/Text")?.GetComponent<UnityEngine.UI.Text>()) != null
				&& floating.text.Length > 0, 30f));
			Assert.True(TutorialEntry.IsTheTutorialRunning("ZonemapFirst"));
			Assert.Equal("This is the city. Every district belongs to a gang of its own weight class.", floating.text);
			Assert.Equal(1f, GameObject.Find("UI_ZoneMap/HighlightArrow_CONTROL").GetComponent<UnityEngine.UI.Graphic>().color.a);
			Player.Run(1f);
			Assert.False(Game.Interactable("UI_ZoneMap"));
			Assert.False(Game.Interactable("UI_Topbar"));

			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Phone.Tap("StoryContinue"));
			// The same Text component shows each next line.
			Assert.Equal("Start in the lightweight district: win its campaign races, and its streets are yours.", floating.text);
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Player.RunUntil(() => Game.Interactable("UI_ZoneMap") && Game.Interactable("UI_Topbar"), 5f));
			Assert.True(SentUnlock("ZoneMapIntroDone"));
			Assert.False(TutorialEntry.IsAnyTutorialRunning());
			Assert.Null(GameObject.Find("ZonemapFirst"));
			Assert.Equal(0f, GameObject.Find("UI_ZoneMap/HighlightArrow_CONTROL").GetComponent<UnityEngine.UI.Graphic>().color.a);

			// back from the hideout: ZonemapFirst is done, ZonemapSecond talks instead
			Assert.True(Phone.Tap("HideoutButton"));
			Assert.True(Player.RunUntil(() => GameObject.Find("RaceButton") != null && Game.Interactable("UI_Hideout_Overview"), 30f));
			Assert.True(Phone.Tap("RaceButton"));
			Assert.True(Player.RunUntil(() => GameObject.Find("UI_StoryOverlay/Left/Line") != null && Line("Left").Length > 0, 30f));
			Assert.True(TutorialEntry.IsTheTutorialRunning("ZonemapSecond"));
			Assert.Null(GameObject.Find("ZonemapFirst"));
			Assert.Equal("Every race you win takes a piece of the district. Own it and its cash flows to you.", Line("Left"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Player.RunUntil(() => Game.Interactable("UI_ZoneMap"), 5f));
			Assert.True(SentUnlock("ZoneMapTutorialDone"));
			Assert.False(TutorialEntry.IsAnyTutorialRunning());
		}

		// The zone map's lesson on the power-up shop (ZonePowerUpsDone) leads through the top bar's button to the shop, whose
		// PowerupShopIntro has a Turbo bought with gold and ends on the way back; neither runs on the next visits.
		[Fact]
		public void TheZoneMapsPowerUpShopLessonLeadsToTheShopsIntroWhichRunsOnceToItsEnd()
		{
			DiContainer container = Game.BootToHideout(details => Game.PastTheTutorials(details, ", \"ShopIntroDone\", \"ZonePowerUpsDone\""));
			Assert.True(Phone.Tap("RaceButton"));
			Assert.True(Player.RunUntil(() => Game.OnScreen("\"The next opponents won't go down easy. Time to get some power-ups.\""), 30f));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Phone.Tap("PUPShopButton"));

			Assert.True(Player.RunUntil(() => TutorialEntry.IsTheTutorialRunning("PowerupShopIntro") && Game.OnScreen("[StoryContinue]"), 30f));
			Assert.True(SentUnlock("PowerupShopIntroStarted"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Phone.Tap("BuyPack1"));
			Assert.True(Player.RunUntil(() => Game.OnScreen("[Button1] \"Continue\""), 5f));
			Assert.Equal("Turbo", Server.Sent("BuyPowerUp").Single().GetString("PowerUpId"));
			// The Turbo costs 2 gold: 20 - 2 = 18.
			Assert.Equal(18, container.Resolve<UserAccount>().Currency.HardCurrency);
			Assert.True(SentUnlock("PowerupShopIntroDone"));
			Assert.True(Phone.Tap("Button1"));
			Assert.True(Player.RunUntil(() => Line("Left") == "It's in your power-up bank now. Head back and use it in a race.", 5f));
			Assert.True(Phone.Tap("StoryContinue"));
			Player.Run(0.5f);
			Assert.True(Phone.Tap("BackButton"));
			Assert.True(Player.RunUntil(() => Game.At(container, ZonemapStateId.ZoneSelect) && Game.Interactable("UI_ZoneMap"), 30f));
			Assert.False(TutorialEntry.IsAnyTutorialRunning());

			// A second before the second visit, for the first tree to be gone.
			Player.Run(1f);
			Assert.True(Phone.Tap("PUPShopButton"));
			Assert.True(Player.RunUntil(() => MenuStateId.Shop.Equals(Game.RootState(container)) && Game.Interactable("UI_Shop"), 10f));
			Player.Run(1f);
			Assert.False(TutorialEntry.IsAnyTutorialRunning());
			// An empty overlay canvas means nothing is on it.
			Assert.Equal("", Game.Canvas("UI_StoryOverlay"));
		}

		// The garage unlocked, the car dealer's garage lesson shows its line once and sends GarageIntroDone.
		[Fact]
		public void TheDealersGarageLessonRunsOnceAndSendsItsUnlock()
		{
			DiContainer container = Game.BootToHideout(details => Game.PastTheTutorials(details, ", \"GarageUnlocked\""));
			Assert.True(Phone.Tap("CarDealerButton"));
			Assert.True(Player.RunUntil(() => TutorialEntry.IsTheTutorialRunning("CarDealerGarageTutorial") && Game.OnScreen("[StoryContinue]"), 10f));
			Assert.Equal("Every car you buy here waits in your garage, one slot for each weight class.", Line("Left"));
			Assert.True(Phone.Tap("StoryContinue"));
			Player.Run(0.5f);
			Assert.True(SentUnlock("GarageIntroDone"));
			Assert.False(TutorialEntry.IsAnyTutorialRunning());

			Assert.True(Phone.Tap("BackButton"));
			Assert.True(HideoutTests.Reach(container, HideoutStateId.Overview));
			Assert.True(Phone.Tap("CarDealerButton"));
			Assert.True(HideoutTests.Reach(container, HideoutStateId.CarDealer));
			Player.Run(1f);
			Assert.Null(GameObject.Find("CarDealerGarageTutorial"));
			Assert.Equal("", Game.Canvas("UI_StoryOverlay"));
		}

		// A lost race with a loss record: the race again while the mentor's loss story is over its result leaves no story.
		[Fact]
		public void TheLossStoryOverTheResultEndsWhenTheRaceIsRacedAgain()
		{
			var run = new RaceRun(account: RaceRun.ReturningPlayer().Replace("\"PedestrianIntroDone\"", "\"PedestrianIntroDone\", \"ResultsUpgradeReminderDone\""));
			// WasGearShiftMissed is the loss record that brings the gear shift story below.
			Server.SetAnswer("Crash", Game.Answer("Events", "Crash").Replace("\"EquippedPowerups\": {}", "\"EquippedPowerups\": {}, \"LossRecord\": {\"WasGearShiftMissed\": true}"));
			run.Launch();
			Assert.True(Player.RunUntil(() => Game.OnScreen("\"You missed your gear shifts. Tap when the needle is in the green.\""), 60f));
			// The retry is tapped while the story is still over the result.
			Assert.True(Player.RunUntil(() => Phone.Tap("ReRace"), 10f));
			Assert.True(Player.RunUntil(() => run.At(RaceStateId.CarPorn), 30f));
			// Racing again ends the loss story's tree and empties the overlay.
			Assert.Null(GameObject.Find("ResultsLossMessaging"));
			Assert.Equal("", Game.Canvas("UI_StoryOverlay"));
		}
	}
}
