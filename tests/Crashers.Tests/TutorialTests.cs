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
	}
}
