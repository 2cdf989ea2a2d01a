using System.Linq;
using Crashers.GameStates.Menu;
using GameSparks.StandIn;
using Happy.Messages;
using Newtonsoft.Json.Linq;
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

		static bool Interactable(string name)
		{
			return GameObject.Find(name).GetComponent<UnityEngine.UI.Selectable>().IsInteractable();
		}

		[Fact]
		public void TheDealersBuyCarReminderAndTheFirstUpgradeTutorialRunOnTheirScreensLockAndUnlockThemAndEndWithTheirUnlocks()
		{
			// a player sent to the dealer by the zone map's reminder, who has not upgraded yet
			DiContainer container = Game.BootToHideout(json =>
			{
				JObject answer = JObject.Parse(HideoutTests.Account(3000)(json));
				answer["scriptData"]["UserAccount"]["Unlocks"] = new JArray("PlayerNameSet", "ShowCarAllowed", "GarageUnlocked", "ZoneBuyCarReminderZoneDone");
				return answer.ToString();
			});
			Assert.True(Phone.Tap("CarDealerButton"));
			Assert.True(Player.RunUntil(() => GameObject.Find("UI_StoryOverlay/Left/Line") != null, 10f));
			Assert.True(TutorialEntry.IsTheTutorialRunning("DealerBuyCarReminder"));
			Assert.Equal("This is the dealer, kid. The lightweight cars are over here.", Line("Left"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.Equal("Buy a second car and you can pick the right one for each race.", Line("Left"));
			Assert.True(Phone.Tap("StoryContinue"));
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
			Assert.Null(GameObject.Find("UI_Hideout_Upgrade/Info/Description"));
			Assert.True(Phone.Tap("Power"));
			Assert.True(Interactable("PurchaseButton"));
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
			Assert.True(HideoutTests.Reach(container, HideoutStateId.Overview));
			Assert.True(Phone.Tap("CarDealerButton"));
			Assert.True(HideoutTests.Reach(container, HideoutStateId.CarDealer));
			Player.Run(1f);
			Assert.True(Phone.Tap("UpgradeButton"));
			Assert.True(HideoutTests.Reach(container, HideoutStateId.Upgrade));
			Player.Run(1f);
			Assert.False(TutorialEntry.IsAnyTutorialRunning());
			Assert.Null(GameObject.Find("UI_StoryOverlay"));
		}
	}
}
