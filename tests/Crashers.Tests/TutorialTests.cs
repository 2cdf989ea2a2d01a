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

		// A player past the hideout's first tutorial opens the zone map: ZonemapFirst talks over the locked map, highlights
		// it, sends its unlock and gives the map back; the next visit brings the zone map's next tutorial instead.
		[Fact]
		public void TheZoneMapsFirstTutorialRunsOverTheLockedMapAndGivesItBackThenTheNextVisitBringsTheNextOne()
		{
			Game.BootToHideout(details => Game.PastTheTutorials(details, ", \"LightMainUnlocked\""));
			UnityEngine.UI.Text floating = null;
			Assert.True(Phone.Tap("RaceButton"));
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
	}
}
