using System.Linq;
using Crashers.GameStates;
using Crashers.GameStates.Menu;
using GameSparks.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	// The zone map: from the hideout to the zones and their race locations (the GetZonesData answer), a location's race
	// info, the car chosen for it, the race's story, and the race, selected on the server, that starts.
	public class ZoneMapTests
	{
		// A returning player past the hideout's tutorials (and with these unlocks more), with two lightweight cars (the Hawk
		// selected, the Eagle), taps Race in the hideout and is on the zone map, ready to choose.
		static DiContainer BootToZoneMap(string moreUnlocks = "")
		{
			// The inserted Eagle entry ends in a comma. It therefore relies on the booted
			// account's existing car entry, the Hawk, following it.
			DiContainer container = Game.BootToHideout(details => Game.PastTheTutorials(details, moreUnlocks)
				.Replace("\"OwnedCars\": {", "\"OwnedCars\": {\"Eagle\": {\"CarId\": \"Eagle\", \"InstalledUpgrades\": {}, \"UnlockedItems\": [], \"IsNew\": false}, "));
			Game.OpenZoneMap(container);
			return container;
		}

		// Closes the popup over the zone map, which takes the touches again.
		static void ClosePopup(string button)
		{
			Assert.True(Phone.Tap(button));
			// The popup must be gone and the map interactable again. Otherwise the next tap could
			// land on neither.
			Assert.True(Player.RunUntil(() => !Phone.Screen().Contains("UI_Popup_") && Game.Interactable("UI_ZoneMap"), 5f));
		}

		[Fact]
		public void FromTheHideoutThePlayerOpensARaceLocationSeesItsRaceChoosesACarAndReachesThatRaceSelectedOnTheServer()
		{
			DiContainer container = BootToZoneMap();
			UserAccount account = container.Resolve<UserAccount>();

			// the zones and their race locations as the zones data has them: the player's lightweight district open
			Assert.Single(Server.Sent("GetZonesData"));
			string map = Game.Canvas("UI_ZoneMap");
			Assert.Contains("\"Lightweight district\"\n  [ButtonRight] \">\"\n  \"0%\"\n  [MainLocation] \"Campaign\"\n  [GrindLocation] \"Grinder\"\n"
				+ "  [MultiplayerLocation] \"Arena\"\n  [SpecificLocation1] \"Car challenge\"\n  [SpecificLocation2] \"Car challenge\"\n"
				+ "  [SpecificLocation3] \"Car challenge\"\n  [SpecialLocation] \"Special event\"\n  [Garage] \"Garage\"\n  \"Middleweight district\"\n  [ButtonLeft] \"<\"\n  [ButtonRight] \">\"\n  \"0%\"\n  \"Locked\"\n", map);
			Assert.Contains("[RaceButton] \"Race\" (not interactable)", map);
			// The tap fails because the race info is not open until a location is chosen.
			Assert.False(Phone.Tap("PUPButton"), "the race info, and its power-up bank, wait for a race location");

			// a race location: its race, the campaign's first, with the opponent, the reward and the health it costs
			Assert.True(Phone.Tap("Light/MainLocation"));
			Player.Run(0.5f);
			// The race is selected locally here. SelectRace is only sent after the story, as
			// checked below.
			Assert.Equal("Light_Main1", account.SelectedRaceData.RaceId);
			Assert.Contains("== UI_ZoneMap_ZoneSelect ==\n  \"Hawk\"\n  \"A local show-off in a borrowed Hawk.\"\n  \"Easy\"\n  \"IF:1200\"\n"
				+ "  \"Reward\"\n  \"150\"\n  \"Health cost\"\n  \"10\"\n", Phone.Screen());
			Assert.Contains("[RaceButton] \"Race\"\n", Game.Canvas("UI_ZoneMap"));

			// the car: the popup's garage of the zone's weight class; the Eagle chosen on the server
			Assert.True(Phone.Tap("ChooseCarButton"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("[Slot0]"), 5f));
			// The slot order expected: Eagle before the selected Hawk, then the buy slot, then an
			// empty slot that is not interactable.
			Assert.Contains("\"Lightweight\"\n  [Slot0] \"Eagle\"\n  [Slot1] \"Hawk\" \"Selected\"\n  [Slot2] \"Buy a car\"\n  [Slot3] (not interactable)\n",
				Game.Canvas("UI_Popup_ZoneMapCarSelect"));
			Assert.True(Phone.Tap("Slot0"));
			Assert.True(Player.RunUntil(() => account.CurrentCarId == "Eagle", 5f));
			Assert.Equal("Eagle", Server.Sent("SelectCar").Single().GetString("CarId"));
			Assert.Contains("[Slot0] \"Eagle\" \"Selected\"\n  [Slot1] \"Hawk\"\n", Game.Canvas("UI_Popup_ZoneMapCarSelect"));
			// Tapping outside the popup closes it. The game stays in the menu, with no race
			// started.
			ClosePopup("Outside");
			Assert.Equal(GameStateId.Menu, container.Resolve<IGameStateMachine<GameStateId>>().CurrentStateId);

			// the race: its story first, then selected on the server with the car, the versus screen, the race
			Assert.True(Phone.Tap("RaceButton"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("Show him he doesn't."), 5f));
			Assert.Contains("== UI_StoryOverlay ==\n  \"Cleaver\"\n  \"That kid in the Hawk thinks he owns this block. Show him he doesn't.\"\n", Phone.Screen());
			// While the story shows, the race has not been sent to the server.
			Assert.Empty(Server.Sent("SelectRace"));
			Assert.True(Phone.Tap("StoryContinue"));
			Assert.True(Player.RunUntil(() => Game.Canvas("UI_Versus").Contains("[ContinueButton] \"Continue\"\n"), 30f));
			GameSparks.Core.GSData selectRace = Server.Sent("SelectRace").Single();
			// The five fields are compared in order. For this zone the ZoneId and the WeightClass
			// are both "Light".
			Assert.Equal(new[] { "Light_Main1", "MainLocation", "Light", "Eagle", "Light" },
				new[] { "RaceId", "LocationId", "ZoneId", "CarId", "WeightClass" }.Select(selectRace.GetString));
			Assert.True(Phone.Tap("ContinueButton"));
			IGameStateMachine<GameStateId> game = container.Resolve<IGameStateMachine<GameStateId>>();
			Assert.True(Player.RunUntil(() => game.CurrentStateId == GameStateId.Race && !game.IsInTransition, 30f));
			Assert.Equal("Light_Main1", account.SelectedRaceData.RaceId);
			Assert.Equal("Eagle", account.CurrentCar.CarId);
		}

		[Fact]
		public void BackFromTheArenaTheZoneMapTakesTheTouchesAndItsRaceIsRaced()
		{
			// Extra unlocks start with a comma because they are appended to the existing unlock
			// list.
			DiContainer container = BootToZoneMap(", \"LightMultiplayerUnlocked\", \"ArenaIntroDone\"");
			Assert.True(Phone.Tap("Light/MultiplayerLocation"));
			Assert.True(Player.RunUntil(() => Game.At(container, ArenaStateId.Overview) && Game.Interactable("UI_Arena"), 30f));

			// the arena's way back: the zone map, usable; a race chosen there and raced
			Assert.True(Phone.Tap("BackButton"));
			Assert.True(Player.RunUntil(() => Game.At(container, ZonemapStateId.ZoneSelect) && Game.Interactable("UI_ZoneMap"), 30f));
			Assert.True(Phone.Tap("Light/MainLocation"));
			Player.Run(0.5f);
			Assert.True(Phone.Tap("RaceButton"));
			// Tapping in the predicate retries until the story's Continue button exists.
			Assert.True(Player.RunUntil(() => Phone.Tap("StoryContinue"), 5f));
			new RaceRun(container);
			Assert.Equal("Light_Main1", Server.Sent("SelectRace").Single().GetString("RaceId"));
		}

		[Fact]
		public void ALockedLocationOrZoneShowsTheGamesPopupWhyAndSelectsNoRace()
		{
			DiContainer container = BootToZoneMap();
			UserAccount account = container.Resolve<UserAccount>();
			IGameStateMachine<MenuStateId> menu = container.Resolve<IGameStateMachine<MenuStateId>>();

			// locations locked until their unlock
			Assert.True(Phone.Tap("Light/GrindLocation"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("UI_Popup_1ButtonText"), 5f));
			Assert.Contains("== UI_Popup_1ButtonText ==\n  \"Not yet\"\n  \"Win more races in this district to open the grinder.\"\n  [Button0] \"OK\"\n", Phone.Screen());
			ClosePopup("Button0");
			Assert.True(Phone.Tap("Light/MultiplayerLocation"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("UI_Popup_1ButtonText"), 5f));
			Assert.Contains("\"Win more races in this district to open the arena.\"", Phone.Screen());
			ClosePopup("Button0");
			// Locked locations select no race and leave the menu on the zone map.
			Assert.Null(account.SelectedRaceData);
			Assert.Equal(MenuStateId.ZoneMap, menu.CurrentStateId);

			// a zone for which the player has no car
			Assert.True(Phone.Tap("Indicators/Middle"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("UI_Popup_2ButtonText"), 5f));
			Assert.Contains("== UI_Popup_2ButtonText ==\n  \"Middleweight zone\"\n  \"You need a middleweight car to race here.\"\n  [Button0] \"Car dealer\"\n  [Button1] \"Nah\"\n",
				Phone.Screen());
			ClosePopup("Button1");
			// The current zone moves to Middle, but the weight class stays Light. With no fitting
			// car, Race stays disabled.
			Assert.Equal("Middle", account.CurrentZoneId);
			Assert.Equal(WeightClass.Light, account.CurrentlySelectedWeightClass);
			Assert.Contains("[RaceButton] \"Race\" (not interactable)", Game.Canvas("UI_ZoneMap"));
			Assert.Empty(Server.Sent("SelectRace"));
		}

		[Fact]
		public void TheServersRefusalsLeadBackToTheHideoutWithoutZonesAndStartNoRaceItDidNotSelect()
		{
			// the zones data refused (and refused again): back to the hideout
			DiContainer container = Game.BootToHideout(details => Game.PastTheTutorials(details));
			Server.SetAnswer("GetZonesData", "{\"error\": {\"locaId\": \"SERVER_ERROR_MESSAGE\"}}");
			Assert.True(Phone.Tap("RaceButton"));
			IGameStateMachine<HideoutStateId> hideout = container.Resolve<IGameStateMachine<HideoutStateId>>();
			// Exactly two GetZonesData requests: the refused request is asked again before the
			// game falls back to the overview.
			Assert.True(Player.RunUntil(() => Server.Sent("GetZonesData").Count == 2 && hideout.CurrentStateId == HideoutStateId.Overview
				&& !hideout.IsInTransition && Phone.Screen().Contains("== UI_Hideout_Overview =="), 30f));
			// A refused zones request never builds the zone map.
			Assert.Null(GameObject.Find("UI_ZoneMap"));

			// the zones data given, the race refused: no race starts
			Server.SetAnswer("GetZonesData", Game.Answer("Events", "GetZonesData"));
			Server.SetAnswer("SelectRace", "{\"error\": {\"locaId\": \"SERVER_ERROR_MESSAGE\"}}");
			// Waits until the hideout's Race button works again before reopening the map.
			Assert.True(Player.RunUntil(() => GameObject.Find("RaceButton")?.GetComponent<UnityEngine.UI.Button>().IsInteractable() == true, 10f));
			Game.OpenZoneMap(container);
			Assert.True(Phone.Tap("Light/MainLocation"));
			Player.Run(0.5f);
			Assert.True(Phone.Tap("RaceButton"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("Show him he doesn't."), 5f));
			Assert.True(Phone.Tap("StoryContinue"));
			// The refused SelectRace is sent only once.
			Assert.True(Player.RunUntil(() => Server.Sent("SelectRace").Count == 1, 5f));
			// Ten seconds leaves room for any late race start, which must not happen.
			Player.Run(10f);
			Assert.Equal(GameStateId.Menu, container.Resolve<IGameStateMachine<GameStateId>>().CurrentStateId);
			Assert.DoesNotContain("UI_Versus", Phone.Screen());
			// Health is untouched: the location's cost of 10 is not taken when the race is
			// refused.
			Assert.Contains("\"100/100\"", Game.Canvas("UI_Topbar"));
		}

		[Fact]
		public void EachOfTheGrindersDifficultiesShowsTheServersGrinderDataWithItsOwnOpponentAndIsRaced()
		{
			DiContainer container = BootToZoneMap(", \"LightGrindUnlocked\"");
			UserAccount account = container.Resolve<UserAccount>();

			// the grinder asks the server for its data: each difficulty's impact force and reward
			Assert.True(Phone.Tap("Light/GrindLocation"));
			Player.Run(0.5f);
			// Unlike the campaign location, the grinder sends SelectRace as soon as it is tapped,
			// for its easy race.
			Assert.Equal(new[] { "GrindLocation", "Light_GrindEasy" }, new[] { "LocationId", "RaceId" }.Select(Server.Sent("SelectRace").Single().GetString));
			Assert.Contains("\"Grinders looking for a fight.\"\n  \"Easy\"\n  \"IF:1100\"\n  \"Reward\"\n  \"90\"\n", Game.Canvas("UI_ZoneMap_ZoneSelect"));

			// the other difficulties: an opponent of their own (a car of their level), from the same data
			Assert.True(Phone.Tap("Grind/Middle"));
			Player.Run(0.5f);
			Assert.Contains("== UI_ZoneMap_ZoneSelect ==\n  \"Hawk\"\n  \"Grinders looking for a fight.\"\n  \"Easy\"\n  \"IF:1600\"\n  \"Reward\"\n  \"140\"\n", Phone.Screen());
			Assert.True(Phone.Tap("Grind/Hard"));
			Player.Run(0.5f);
			Assert.Contains("== UI_ZoneMap_ZoneSelect ==\n  \"Eagle\"\n  \"Grinders looking for a fight.\"\n  \"Hard\"\n  \"IF:2200\"\n  \"Reward\"\n  \"200\"\n", Phone.Screen());
			// Switching difficulty reuses the same answer without asking the server again.
			Assert.Single(Server.Sent("SelectRace"));
			Assert.Equal(new[] { "Light_GrindHard", "Eagle_Level_4" }, new[] { account.SelectedRaceData.RaceId, account.SelectedRaceData.Opponent.AssetId });

			// raced against that opponent's car
			Assert.True(Phone.Tap("RaceButton"));
			new RaceRun(container);
			// Last, because the grinder's tap already sent a SelectRace before the race started.
			Assert.Equal("Light_GrindHard", Server.Sent("SelectRace").Last().GetString("RaceId"));
			Assert.Equal("Eagle_Level_4", container.Resolve<CarProvider>().GetCarViewOfRole(CarProvider.CarRole.Enemy).AssetID);
		}

		[Fact]
		public void TheSpecialEventIsRacedFromTheZoneMapAndItsWinIsOfferedToShare()
		{
			DiContainer container = BootToZoneMap(", \"ThirdCrash\"");
			UserAccount account = container.Resolve<UserAccount>();
			Assert.True(Phone.Tap("Light/SpecialLocation"));
			Player.Run(0.5f);
			Assert.Equal("Light_Special", account.SelectedRaceData.RaceId);
			Assert.Contains("== UI_ZoneMap_ZoneSelect ==\n  \"Hawk\"\n  \"Mad Molly is back in town for one night only.\"\n  \"Easy\"\n  \"IF:1200\"\n  \"Reward\"\n  \"300\"\n",
				Phone.Screen());

			Assert.True(Phone.Tap("RaceButton"));
			var run = new RaceRun(container);
			Assert.Equal("SpecialLocation", Server.Sent("SelectRace").Single().GetString("LocationId"));
			run.Launch();
			// This test wins the special race by shifting at five successive markers.
			for (int i = 0; i < 5; i++)
			{
				run.ShiftAtTheNextMarker();
			}
			Assert.True(Player.RunUntil(() => run.At(RaceStateId.Result), 40f));
			Assert.True(account.LastRaceResult.PlayerIsWinner);

			// back on the zone map, the district's ownership counts up, then the win is offered to share
			Assert.True(Player.RunUntil(() => Phone.Tap("Continue"), 30f));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("== UI_Popup_ShareSpecialRace =="), 30f));
			// A single special win raises the district's ownership from 0% to 5%.
			Assert.Contains("\"5%\"", Game.Canvas("UI_ZoneMap"));
			Assert.Contains("== UI_Popup_ShareSpecialRace ==\n  \"Special race won!\"\n  [ShareButton] \"Share\"\n", Phone.Screen());
		}
	}
}
