using System.Linq;
using GameSparks.StandIn;
using Happy.Messages;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	// The tutorials: the boot scene's FractionEntryPoint tree loads, from the balance data's entry points, the tutorial
	// for the state that is ready; the tutorial's tree runs on the player's taps on the story overlay.
	public class TutorialTests
	{
		static string Line(string side)
		{
			return GameObject.Find("UI_StoryOverlay/" + side + "/Line").GetComponent<UnityEngine.UI.Text>().text;
		}

		static bool SentUnlock(string unlockId)
		{
			return Server.Sent("PersistentUnlock").Any(request => request.GetString("UnlockID") == unlockId);
		}

		[Fact]
		public void ANewPlayersFirstHideoutTutorialStartsFromItsEntryPointRunsOnTheTapsAndEndsWithItsUnlockNotToRunAgain()
		{
			DiContainer container = Game.BootToNamePrompt();
			Assert.True(Phone.Type("PlayerNameInputField", "Max"));
			Assert.True(Phone.Tap("OkButton"));

			// the hideout is ready: the entry point (ShowCarAllowed still locked) starts HideoutFirst
			Assert.True(Player.RunUntil(() => GameObject.Find("UI_StoryOverlay/Right/Line") != null, 30f));
			Assert.True(TutorialEntry.IsTheTutorialRunning("HideoutFirst"));
			Assert.Equal("So you're the new driver. In this town, whoever crashes hardest rules the streets.", Line("Right"));
			Assert.False(GameObject.Find("UI_Hideout_Overview").GetComponent<CanvasGroup>().interactable);
			Assert.True(SentUnlock("LightMainUnlocked"));

			Assert.True(Phone.Tap("StoryContinue"));
			Assert.Equal("Cleaver will show you how it works. Don't let me down.", Line("Right"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.Equal("Welcome to the hideout, kid. This is where your cars live.", Line("Left"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.Equal("Here she is. Take her out and show the boss what you can do.", Line("Left"));
			Assert.True(SentUnlock("ShowCarAllowed"));
			Player.Run(1f);
			Assert.True(Phone.Tap("StoryContinue"));
			Player.Run(0.5f);

			// the tree has ended: the tutorial is unloaded and its race is selected
			Assert.False(TutorialEntry.IsAnyTutorialRunning());
			Assert.Null(GameObject.Find("HideoutFirst"));
			Assert.Equal("Middle_Tutorial", Server.Sent("SelectRace").Single().GetString("RaceId"));
			Assert.True(container.Resolve<IUnlockSystem<UnlockId>>().IsUnlocked(UnlockId.ShowCarAllowed));

			// the hideout ready again: the entry point does not start it again
			container.Resolve<IHappyMessengerHub>().Publish(new HideoutStateEnteredMessage(this, "State://Menu/Hideout/Overview"));
			Player.Run(1f);
			Assert.Null(GameObject.Find("HideoutFirst"));
			Assert.False(TutorialEntry.IsAnyTutorialRunning());
		}

		[Fact]
		public void TheDarkWebIntroLocksTheDarkWebLeadsThroughItsFreePowerUpAndSponsorAndGivesTheTopBarBackNotToRunAgain()
		{
			// the server gives the intro's sponsor (locked for others) free
			Game.BootToHideout(details => Game.PastTheTutorials(details, ", \"DarkwebUnlocked\""), () => Server.SetAnswer("BuySponsor",
				"{\"scriptData\": {\"PowerItems\": [{\"Id\": \"PipsqueakInvestmentsInc\", \"Charges\": 3, \"Type\": \"Sponsor\"}], \"Currency\": {\"SoftCurrency\": 500, \"HardCurrency\": 20}}}"));
			Assert.True(Phone.Tap("DarkwebButton"));

			// the dark web is ready: DarkwebIntro (DarkwebIntroDone still locked) takes the screen and the top bar
			Assert.True(Player.RunUntil(() => GameObject.Find("UI_StoryOverlay/Left/Line") != null, 30f));
			Assert.True(TutorialEntry.IsTheTutorialRunning("DarkwebIntro"));
			Assert.Equal("Welcome to the dark web, kid. Anything a driver needs, no questions asked.", Line("Left"));
			Assert.False(Game.Interactable("UI_DarkWeb"));
			Assert.False(Game.Interactable("UI_Topbar"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Phone.Tap("StoryContinue"));

			// the power-ups: a scroll down the page, then its free power-up
			Assert.True(Phone.Swipe("down"));
			Assert.True(Phone.Tap("BuyWithGold"));
			Assert.True(Player.RunUntil(() => Line("Left") == "That one's on the house. Equip it, and your rival won't know what hit him.", 5f));
			Assert.Equal("Armadildo", Server.Sent("BuyPowerUp").Single().GetString("PowerUpId"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Phone.Tap("StoryContinue"));

			// the sponsors: the free one
			Assert.Contains("  \"Pipsqueak Investments Inc.\"\n  \"25% more cash from every race.\"\n  \"3h 0m 0s\"\n  [BuyWithGold]", Game.Canvas("UI_DarkWeb"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Phone.Tap("BuyWithGold"));
			Assert.True(Player.RunUntil(() => Line("Left") == "Your first sponsor. Win races and they'll keep the cash coming.", 5f));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(SentUnlock("DarkwebIntroDone"));
			Assert.True(Phone.Tap("StoryContinue"));

			// only the way back is left, and it ends the tree: the tutorial unloaded, the top bar whole again
			Assert.Contains("  [BackButton] \"Back\"\n  \"100/100\"\n  [HealthPlusButton] \"+\" (not interactable)\n  \"1\"\n"
				+ "  [CurrencyButton] \"500\" (not interactable)\n", Game.Canvas("UI_Topbar"));
			Assert.True(Phone.Tap("BackButton"));
			Assert.True(Player.RunUntil(() => Game.Interactable("UI_Hideout_Overview"), 10f));
			Assert.False(TutorialEntry.IsAnyTutorialRunning());
			Assert.Null(GameObject.Find("DarkwebIntro"));
			Assert.Contains("  [OptionsButton] \"Options\"\n  \"100/100\"\n  [HealthPlusButton] \"+\" (not interactable)\n  \"1\"\n"
				+ "  [CurrencyButton] \"500\"\n  [GoldButton] \"20\"\n", Game.Canvas("UI_Topbar"));

			// the dark web again: no tutorial
			Assert.True(Phone.Tap("DarkwebButton"));
			Assert.True(Player.RunUntil(() => Game.Interactable("UI_DarkWeb"), 10f));
			Player.Run(1f);
			Assert.False(TutorialEntry.IsAnyTutorialRunning());
			Assert.True(Game.Interactable("UI_Topbar"));
		}
	}
}
