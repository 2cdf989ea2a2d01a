using System.IO;
using Crashers.GameStates;
using Crashers.GameStates.Menu;
using GameSparks.StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	// The game as the job tests start and watch it: booted from its boot scene (Views/Boot.json) on the stand-ins, its
	// states, and what the phone's screen shows.
	static class Game
	{
		// The test run's own folder (the tests' views, copies of the program's folders), removed when the run ends (TestRun).
		internal static readonly string Folder = Directory.CreateTempSubdirectory("crashers-tests-").FullName;

		// A scene context that installs nothing: the start of a test's own scene.
		internal const string SceneContext = @"{""name"": ""SceneContext"", ""components"": {
			""Zenject.CompositionRoot"": {""Installers"": [""SceneContext:EmptyInstaller""]}, ""Crashers.Installers.EmptyInstaller"": {}}}";

		// The GameSparks stand-in's answer in its data folder (Events or Requests), as the program has it.
		internal static string Answer(string folder, string name)
		{
			// Answers come from the test output folder, so one shared copy serves all tests.
			return File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "GameSparks", folder, name + ".json"));
		}

		// The engine and the server stand-in reset, the test's set-up (the device's, the server's answers), then the boot
		// scene loaded: the game's container.
		internal static DiContainer Boot(System.Action setUp = null)
		{
			// Both resets come before setUp, so they cannot clear what setUp configures.
			Player.Reset();
			Server.Reset();
			// setUp runs before the scene loads, so the boot sees its answers and folders.
			setUp?.Invoke();
			SceneManager.LoadScene("Boot");
			// One frame runs the loaded scene before its container is handed back.
			Player.Frame();
			return GlobalCompositionRoot.Instance.Container;
		}

		// Boots until the new player is asked for a name.
		internal static DiContainer BootToNamePrompt(System.Action setUp = null)
		{
			DiContainer container = Boot(setUp);
			Assert.True(Player.RunUntil(() => At(container, GameStateId.TapToStart) && Interactable("PlayerNameInput"), 30f));
			return container;
		}

		// A returning player (named, past the first install's tutorial) taps Tap to Start and is in the hideout; a test
		// may change the player's account further, and set up the device (e.g. its PlayerPrefs) or the server's answers
		// before the game starts.
		internal static DiContainer BootToHideout(System.Func<string, string> account = null, System.Action setUp = null)
		{
			DiContainer container = Boot(() =>
			{
				// The caller's set-up runs first, so its own AccountDetailsRequest answer is
				// always replaced below.
				setUp?.Invoke();
				// The answer file must hold this exact text; otherwise the player stays a
				// first-install player. The account function receives the replaced text, which
				// PastTheTutorials matches.
				string details = ReturningAccount().Replace("\"Unlocks\": [\"FirstInstall\"]", "\"Unlocks\": [\"PlayerNameSet\"]");
				Server.SetAnswer("AccountDetailsRequest", account != null ? account(details) : details);
			});
			Assert.True(Player.RunUntil(() => GameObject.Find("ContinueButton") != null, 30f));
			Assert.True(Phone.Tap("ContinueButton"));
			// Waits for the root, hideout and menu machines to settle, so the test's first tap
			// does not land during a transition.
			Assert.True(Player.RunUntil(() => HideoutStateId.Overview.Equals(RootState(container))
				&& !container.Resolve<IGameStateMachine<HideoutStateId>>().IsInTransition && !Menu(container).IsInTransition, 30f));
			return container;
		}

		// The new player's account answer with the Hawk, bought at the car dealer after the first race, for the mentor's car:
		// a returning player's car.
		internal static string ReturningAccount()
		{
			return Answer("Requests", "AccountDetailsRequest").Replace("TutorialCar", "Hawk");
		}

		// The account answer of a returning player (BootToHideout's) past the hideout's tutorials, the first race and the zone
		// map's lessons on the grinder, the arena, the daily quests and the car's condition, with these unlocks more (", \"Name\"...").
		internal static string PastTheTutorials(string details, string moreUnlocks = "")
		{
			// This only matches details that still read ["PlayerNameSet"]. moreUnlocks must start
			// with a comma.
			return details.Replace("\"Unlocks\": [\"PlayerNameSet\"]",
				"\"Unlocks\": [\"PlayerNameSet\", \"ShowCarAllowed\", \"UpgradeTutorialDone\", \"FirstRaceTutorialFinished\", \"DailyBonusIntroDone\", "
				+ "\"ZoneMapGrindTutorialDone\", \"ZoneMultiplayerIntroDone\", \"DailyChallengeIntroDone\", \"ZoneConditionInfoDone\"" + moreUnlocks + "]");
		}

		// The hideout's Race button taps to the zone map, ready to choose.
		internal static void OpenZoneMap(DiContainer container)
		{
			IGameStateMachine<ZonemapStateId> zoneMap = container.Resolve<IGameStateMachine<ZonemapStateId>>();
			Assert.True(Phone.Tap("RaceButton"));
			Assert.True(Player.RunUntil(() => zoneMap.CurrentStateId == ZonemapStateId.ZoneSelect && !zoneMap.IsInTransition
				&& Interactable("UI_ZoneMap"), 30f));
		}

		/// <summary>
		/// False while the machine is in transition, even when its id already matches.
		/// </summary>
		internal static bool At<TStateId>(DiContainer container, TStateId state) where TStateId : System.IConvertible
		{
			IGameStateMachine<TStateId> gsm = container.Resolve<IGameStateMachine<TStateId>>();
			return !gsm.IsInTransition && gsm.CurrentStateId.Equals(state);
		}

		// The state the root state machine is in: the innermost of the nested ones.
		internal static object RootState(DiContainer container)
		{
			// Assumes the bound root machine is a RootGameStateMachine; the cast throws otherwise.
			return ((RootGameStateMachine<RootStateId>)container.Resolve<IGameStateMachine<RootStateId>>()).ActiveState;
		}

		internal static IGameStateMachine<MenuStateId> Menu(DiContainer container)
		{
			return container.Resolve<IGameStateMachine<MenuStateId>>();
		}

		internal static bool OnScreen(string text)
		{
			return Phone.Screen().Contains(text);
		}

		// What one canvas shows ("" if it is not on screen).
		internal static string Canvas(string name)
		{
			string screen = Phone.Screen();
			int start = screen.IndexOf("== " + name + " ==\n");
			if (start < 0)
				return "";
			// The header is name.Length + 7 characters, so this search starts at its line break.
			// For "UI_Dev" it starts at start + 12, past the header's own "== ". Any later "== ",
			// in text or in the next header, ends the slice.
			int end = screen.IndexOf("== ", start + name.Length + 6);
			return end < 0 ? screen.Substring(start) : screen.Substring(start, end - start);
		}

		// What a popup shows, and whatever is over it ("" if it is not on screen).
		internal static string Popup(string name)
		{
			string screen = Phone.Screen();
			int start = screen.IndexOf("== " + name + " ==\n");
			// Runs to the end of the screen, so canvases drawn over the popup are included.
			return start < 0 ? "" : screen.Substring(start);
		}

		// Whether the object is there and its canvas group takes the touches.
		internal static bool Interactable(string name)
		{
			GameObject screen = GameObject.Find(name);
			// Expects a CanvasGroup on the object.
			return screen != null && screen.GetComponent<CanvasGroup>().interactable;
		}

		// The engine reset and a scene of the test's own loaded (a view written in the tests' own views folder): its container.
		internal static DiContainer LoadScene(string name, string view)
		{
			Player.Reset();
			WriteView(name, view);
			SceneManager.LoadScene(name);
			return GlobalCompositionRoot.Instance.Container;
		}

		// A view of the test's own, in the tests' own views folder, the run's folder (the engine's views folder from then on).
		internal static void WriteView(string name, string view)
		{
			// LoadScene resets the engine before this runs, so the views folder set here stays in
			// effect for the load.
			Player.ViewsFolder = Folder;
			File.WriteAllText(Path.Combine(Player.ViewsFolder, name + ".json"), view);
		}
	}
}
