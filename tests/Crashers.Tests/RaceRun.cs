using System;
using System.Collections.Generic;
using Crashers.GameStates;
using Crashers.GameStates.Menu;
using GameSparks.StandIn;
using Happy.Messages;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	// A returning player's race, played on the phone: the game booted from its boot scene (Views/Boot.json) with the
	// account of a player past the first tutorials (name set, showroom car shown, first races done, pedestrians and
	// their intro unlocked: the lanes are open), continued on Tap to Start to the hideout, where the showroom shows the
	// Hawk; the race chosen as the zone map chooses it (its location, SelectRace, then EnterRaceMessage: the top bar takes
	// the race's health and enters the race state) and the versus screen continued. The race runs on the game's views
	// (Views/) and data (Resources/, the GameSparks stand-in's answers).
	class RaceRun
	{
		public readonly DiContainer Container;
		public readonly UserAccount Account;
		public readonly IHappyMessengerHub Hub;
		public readonly List<string> Lights = new List<string>();
		public bool IntroPlayed;

		// The account answer with the player's name and unlocks, and (JSON) the power items owned and equipped.
		public static string ReturningPlayer(string powerItems = "[]", string equipped = "{}")
		{
			string account = Game.ReturningAccount();
			// String.Replace leaves the answer unchanged when the text doesn't match exactly, so
			// these patterns must match the stock account answer character for character.
			const string unlocks = "\"PlayerNameSet\", \"ShowCarAllowed\", \"FirstRaceTutorialFinished\", \"IntroTutorialReward\", \"UpgradeTutorialDone\", \"ThirdCrash\", \"PedestriansUnlocked\", \"PedestrianIntroDone\"";
			// powerItems and equipped are spliced in as raw text and must be valid JSON.
			return account.Replace("\"Unlocks\": [\"FirstInstall\"]", "\"Unlocks\": [\"FirstInstall\", " + unlocks + "]")
				.Replace("\"Currency\": {", "\"PlayerName\": \"Max\", \"Currency\": {")
				.Replace("\"PowerItems\": []", "\"PowerItems\": " + powerItems).Replace("\"EquippedPowerups\": {}", "\"EquippedPowerups\": " + equipped);
		}

		// swipeGestures: the developer setting for lane changes by swipes (else the HUD's lane buttons)
		public RaceRun(string raceId = "Light_Main1", string account = null, bool swipeGestures = false)
		{
			Container = Game.Boot(() =>
			{
				// The swipe setting is stored only when swipes are asked for; otherwise
				// PlayerPrefs are left as they are.
				if (swipeGestures)
				{
					PlayerPrefs.SetString("SwipeGestures", "true");
				}
				// A null account falls back to the returning player with no power items.
				Server.SetAnswer("AccountDetailsRequest", account ?? ReturningPlayer());
			});
			Account = Container.Resolve<UserAccount>();
			Hub = Container.Resolve<IHappyMessengerHub>();
			// The tap fails until the button is on screen, so RunUntil keeps trying until it
			// succeeds.
			Assert.True(Player.RunUntil(() => At(GameStateId.TapToStart) && Phone.Tap("ContinueButton"), 30f));
			CarProvider cars = Container.Resolve<CarProvider>();
			// This waits for both the hideout overview and the player's car before choosing a
			// race.
			Assert.True(Player.RunUntil(() => At(HideoutStateId.Overview) && cars.HasCar(CarProvider.CarRole.Player), 30f));

			// the zone map's race button: the race's location chosen, the race and the car selected on the server, then
			// the race entered
			Account.LastSelectedLocation = new CampaignLocationData(new LocationPackage { LocationId = "MainLocation" });
			bool selected = false;
			Hub.Subscribe<SelectRaceMsg.Success>(msg => selected = true);
			// The car's id and weight class are taken from the account's current car.
			var select = new SelectRaceMsg(this, "MainLocation", Account.CurrentZoneId, raceId, -1);
			select.CarId = Account.CurrentCar.CarId;
			select.WeightClass = Account.CurrentCar.WeightClass;
			Hub.Publish(select);
			Assert.True(Player.RunUntil(() => selected, 5f));
			// The race is entered only after the server has answered the selection.
			Hub.Publish(new EnterRaceMessage(this));
			Continue();
		}

		// A race the test has entered on the zone map itself (its race button, the race's story if any).
		public RaceRun(DiContainer container)
		{
			Container = container;
			Account = Container.Resolve<UserAccount>();
			Hub = Container.Resolve<IHappyMessengerHub>();
			Continue();
		}

		// the versus screen offers to continue once the race has loaded
		void Continue()
		{
			// This subscribes before continuing, so the intro's end is caught.
			Hub.Subscribe<FinishCarPornMessage>(msg => IntroPlayed = true);
			Assert.True(Player.RunUntil(() => Phone.Tap("ContinueButton"), 30f));
			Assert.True(Player.RunUntil(() => At(RaceStateId.CarPorn), 10f));
			// Lights are counted only from the car porn state on.
			UI_Ingame.Instance.OnNextTrafficLightSwitchedOff += () => Lights.Add("light");
		}

		public bool At<TStateId>(TStateId state) where TStateId : IConvertible
		{
			return Game.At(Container, state);
		}

		// The player's car on the track: its view's car pivot (the lane animation moves it sideways).
		public Transform PlayerCar
		{
			// The car is looked up by name on each read.
			get { return GameObject.Find("Player").GetComponent<CarView>().CarPivot; }
		}

		// After the intro, the gas pedal held through the count down and let go half a second before the green light,
		// as the needle sinks into the perfect range; until the cars drive.
		public void Launch()
		{
			Assert.True(Player.RunUntil(() => At(RaceStateId.CountDown), 10f));
			Assert.True(Phone.Press("BTN_GasPedal"));
			// Three lights off plus 0.45 seconds lets go about half a second before the green
			// light.
			Assert.True(Player.RunUntil(() => Lights.Count == 3, 10f));
			Player.Run(0.45f);
			Assert.True(Phone.Release("BTN_GasPedal"));
			Assert.True(Player.RunUntil(() => At(RaceStateId.Drive), 3f));
		}

		// The gear shift button tapped when the next marker's text says "Shift!" (its perfect range).
		public void ShiftAtTheNextMarker()
		{
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("\"Shift!\""), 5f));
			Assert.True(Phone.Tap("BTN_GearShift"));
		}
	}
}
