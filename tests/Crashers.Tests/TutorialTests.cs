using System.Linq;
using Crashers.GameStates;
using GameSparks.StandIn;
using Happy.Messages;
using Happy.UI;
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

		// A returning player's first race with pedestrians (PedestriansUnlocked, the intro not done) and the dark web unlocked:
		// RacePedestrianIntro stops the race before the first pedestrian, shows its lane, takes the gear shift away until the
		// player has steered into it and run it over, sends PedestrianIntroDone at the crash; on the result screen
		// DarkwebResultsIntro locks it but for Continue, which it points at; neither runs again.
		[Fact]
		public void ThePedestrianIntroStopsTheRaceForTheFirstPedestrianAndTheDarkWebsIntroLeadsOnFromItsResult()
		{
			string account = Game.Answer("Requests", "AccountDetailsRequest").Replace("\"Currency\": {", "\"PlayerName\": \"Max\", \"Currency\": {")
				.Replace("\"Unlocks\": [\"FirstInstall\"]", "\"Unlocks\": [\"PlayerNameSet\", \"ShowCarAllowed\", \"FirstRaceTutorialFinished\", \"SecondRaceWon\", \"ThirdCrash\", "
				+ "\"PedestriansUnlocked\", \"DarkwebUnlocked\"]");
			var run = new RaceRun(account: account);
			var hits = new System.Collections.Generic.List<InteractableHitTiming>();
			run.Hub.Subscribe<InteractableHitMessage>(msg => hits.Add(msg.HitTiming));
			HappyButton gearShift = GameObject.Find("BTN_GearShift").GetComponent<HappyButton>();

			Assert.True(Player.RunUntil(() => Game.OnScreen("See the folks on the street?"), 20f));
			Assert.True(TutorialEntry.IsTheTutorialRunning("RacePedestrianIntro"));
			Assert.True(Phone.Tap("StoryContinue"));
			run.Launch();
			Assert.True(Player.RunUntil(() => Time.timeScale == 0f, 3f));
			Assert.Equal("There's one coming up in the left lane.", Line("Left"));
			Assert.False(gearShift.interactable);
			Assert.True(Phone.Tap("StoryContinue"));
			Player.Run(0.1f);
			Assert.True(Game.OnScreen("\"Steer left!\""));
			Assert.Equal(0f, Time.timeScale);

			// steered into its lane the race goes on, runs it over, and stops again for the mentor
			Assert.True(Phone.Tap("BTN_SteerLeft"));
			Assert.Equal(1f, Time.timeScale);
			Assert.True(Player.RunUntil(() => Time.timeScale == 0f, 3f));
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
			Assert.Null(GameObject.Find("RaceCounter"));
			Assert.True(SentUnlock("DarkwebResultsIntroDone"));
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
			Player.Run(1f);
			Assert.Null(GameObject.Find("RacePedestrianIntro"));
		}
	}
}
