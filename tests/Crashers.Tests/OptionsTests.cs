/*
 * Drives the options popup and nearby popups through the booted game: it taps buttons by name,
 * advances play time, and reads each popup's rendered text, the audio category volumes,
 * PlayerPrefs and the requests sent to the server. Most tests start from BootToHideout. Helpers
 * open and close the options popup and wait until it, or the hideout, accepts input again. The
 * Facebook tests script the server's connect answer and give the SDK an earlier login before
 * tapping Connect.
 */
using System.Collections.Generic;
using System.Linq;
using Crashers.GameStates;
using GameSparks.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zenject;
using AudioStandIn = Happy.AudioToolkit.AudioController.StandIn;

namespace Crashers.Tests
{
	// The options popup (the top bar's options button): music, sound effects, notifications, Everyplay, lane centring, the
	// gear shift timing's calibration, Facebook; kept in PlayerPrefs and told to the server on close. Facebook's connect and
	// disconnect, the account mismatch, the rate-me popup and notifications.
	public class OptionsTests
	{
		// A returning player past the tutorials, in the hideout.
		static DiContainer BootToHideout(System.Func<string, string> account = null, System.Action device = null)
		{
			// The test's account edit runs after the tutorial edit, so its changes apply on top of
			// that state; with no edit given, the details pass through unchanged.
			return Game.BootToHideout(details =>
			{
				details = Game.PastTheTutorials(details);
				return account != null ? account(details) : details;
			}, device);
		}

		static void OpenOptions()
		{
			// Opening is not immediate, so the helper waits up to five seconds of play time until
			// the popup accepts input.
			Assert.True(Phone.Tap("OptionsButton"));
			Assert.True(Player.RunUntil(() => Game.Interactable("UI_Popup_Options"), 5f));
		}

		static void CloseOptions()
		{
			Assert.True(Phone.Tap("CloseButton"));
			// Closed means the options canvas renders empty and the hideout takes input again;
			// both must hold before the next tap can land on the hideout.
			Assert.True(Player.RunUntil(() => Game.Canvas("UI_Popup_Options") == "" && Game.Interactable("UI_Hideout_Overview"), 5f));
		}

		[Fact]
		public void ThePlayerSwitchesTheOptionsCalibratesTheGearShiftTimingAndTriesFacebookAndTheOptionsAreKeptAndApplied()
		{
			DiContainer container = BootToHideout();
			UserAccount account = container.Resolve<UserAccount>();
			// Full music volume is the baseline the toggles below are compared with.
			Assert.Equal(1f, AudioStandIn.CategoryVolume("Music"));

			OpenOptions();
			// The open popup puts the game state machine into its generic popup state.
			Assert.Equal(GameStateId.GenericPopup, container.Resolve<IGameStateMachine<GameStateId>>().CurrentStateId);
			// For this player every option starts On and Facebook offers Connect.
			Assert.Equal("== UI_Popup_Options ==\n  \"Options\"\n  \"Support ID: 5c1e2a7f0b3d4e0017a9c001\"\n  \"Music\"\n  [MusicButton] \"On\"\n"
				+ "  \"Sound effects\"\n  [SoundEffectsButton] \"On\"\n  \"Notifications\"\n  [NotificationsButton] \"On\"\n"
				+ "  \"Everyplay\"\n  [EveryplayButton] \"On\"\n  \"Lane centring\"\n  [AutoLaneCentreButton] \"On\"\n"
				+ "  \"Gear shift timing\"\n  [GearShiftButton] \"Calibrate\"\n  \"Facebook\"\n  [FacebookButton] \"Connect\"\n"
				+ "  [CreditsButton] \"Credits\"\n  [CloseButton] \"Close\"\n", Game.Canvas("UI_Popup_Options"));

			// music off: the music is silent; and back on
			Assert.True(Phone.Tap("MusicButton"));
			Assert.Contains("[MusicButton] \"Off\"", Game.Canvas("UI_Popup_Options"));
			// Off drops the music category to 0 at once, before the popup is closed.
			Assert.Equal(0f, AudioStandIn.CategoryVolume("Music"));
			Assert.True(Phone.Tap("MusicButton"));
			Assert.Contains("[MusicButton] \"On\"", Game.Canvas("UI_Popup_Options"));
			Assert.Equal(1f, AudioStandIn.CategoryVolume("Music"));

			// the other options off: sound effects silent (the music plays on), notifications disabled on the device
			foreach (string button in new[] { "SoundEffectsButton", "NotificationsButton", "EveryplayButton", "AutoLaneCentreButton" })
			{
				Assert.True(Phone.Tap(button));
				Assert.Contains("[" + button + "] \"Off\"", Game.Canvas("UI_Popup_Options"));
			}
			// Sound effects off mutes both the SFX and UI categories, while music stays at 1.
			Assert.Equal(0f, AudioStandIn.CategoryVolume("SFX"));
			Assert.Equal(0f, AudioStandIn.CategoryVolume("UI"));
			Assert.Equal(1f, AudioStandIn.CategoryVolume("Music"));
			Assert.False(UTNotifications.Manager.Instance.NotificationsEnabled());
			Assert.False(account.OptionsSettings.AutoLaneCentre);
			Assert.False(container.Resolve<IEveryplayHandler>().AllowEveryplayService);

			// the gear shift timing: six counts, each Shift! tapped a tenth of a second late
			Assert.True(Phone.Tap("GearShiftButton"));
			Player.Frame();
			// Before shows the stored compensation, 0.000 ms here; Now stays "-" until a
			// calibration finishes.
			Assert.Contains("\"Gear shift timing\"\n  \"Before\"\n  \"0.000 ms\"\n  \"Now\"\n  \"-\"\n  [ShiftButton] \"Shift!\"\n  [CalibrateButton] \"Calibrate\"\n",
				Game.Canvas("UI_Popup_Options"));
			Assert.True(Phone.Tap("CalibrateButton"));
			// Waits 2.7 s, then three counts of 0.9 s, then 0.1 s more (5.5 s in all), so the
			// first tap below lands a tenth of a second after the first prompt.
			Player.Run(2.7f + 3 * 0.9f + 0.1f);
			for (int count = 1; count <= 6; count++)
			{
				Assert.Contains("\"Calibrating " + count + "/6\"\n  \"Shift!\"", Game.Canvas("UI_Popup_Options"));
				Assert.True(Phone.Tap("ShiftButton"));
				// Four counts of 0.9 s (3.6 s) until the next prompt; because the wait is the same
				// each round, every tap is the same 0.1 s late.
				Player.Run(4 * 0.9f);
			}
			Assert.True(Player.RunUntil(() => Game.Canvas("UI_Popup_Options").Contains("\"Calibration done\""), 5f));
			float delay = account.OptionsSettings.GearShiftInputCompensation;
			// The measured compensation must lie between 0.075 and 0.105, around the 0.1 s
			// lateness with tolerance on both sides.
			Assert.InRange(delay, 0.08f - 0.005f, 0.1f + 0.005f);
			// Now is formatted with F3 in the invariant culture, so the decimal point matches on
			// any machine; the Calibrate button then reads Run again.
			Assert.Contains("\"Before\"\n  \"0.000 ms\"\n  \"Now\"\n  \"" + delay.ToString("F3", System.Globalization.CultureInfo.InvariantCulture) + " ms\"\n"
				+ "  [ShiftButton] \"Shift!\"\n  [CalibrateButton] \"Run again\"\n", Game.Canvas("UI_Popup_Options"));
			Assert.True(Phone.Tap("DoneButton"));
			// Done hides the calibration panel and its Shift! button.
			Assert.DoesNotContain("[ShiftButton]", Game.Canvas("UI_Popup_Options"));

			// Facebook: nobody is logged in on this device, the login ends as cancelled; nothing is connected
			Assert.True(Phone.Tap("FacebookButton"));
			Player.Run(1f);
			Assert.False(Facebook.Unity.FB.IsLoggedIn);
			// A cancelled login sends no connect request, and the button still offers Connect.
			Assert.Empty(Server.Sent("FacebookConnectRequest"));
			Assert.Contains("[FacebookButton] \"Connect\"", Game.Canvas("UI_Popup_Options"));
			Assert.True(Game.Interactable("UI_Popup_Options"));

			// closed: the options are kept on the device and told to the server
			CloseOptions();
			// Closing sends exactly one UpdateOptionsSettings request; Single fails on zero or
			// several.
			GameSparks.Core.GSData sent = Server.Sent("UpdateOptionsSettings").Single();
			// Each flag is sent as a long with 1 for on; only music stayed on, giving 1, 0, 0, 0,
			// 0 in this key order.
			Assert.Equal(new long?[] { 1, 0, 0, 0, 0 }, new[] { "Music", "SoundEffects", "Notifications", "Everyplay", "AutoLaneCentre" }.Select(sent.GetLong));
			Assert.Equal(1, PlayerPrefs.GetInt(OptionsSettingsData.PrefsKey_Music));
			Assert.Equal(0, PlayerPrefs.GetInt(OptionsSettingsData.PrefsKey_EFX));
			Assert.Equal(0, PlayerPrefs.GetInt(OptionsSettingsData.PrefsKey_Notifications));
			Assert.Equal(0, PlayerPrefs.GetInt(OptionsSettingsData.PrefsKey_EveryPlay));
			Assert.Equal(0, PlayerPrefs.GetInt(OptionsSettingsData.PrefsKey_AutoLaneCentre));
			// The calibrated compensation is kept as a float and equals the value the account
			// holds.
			Assert.Equal(delay, PlayerPrefs.GetFloat(OptionsSettingsData.PrefsKey_GearShiftInput));

			// opened again, it shows what was kept
			OpenOptions();
			// Reopening shows the kept values, not the defaults.
			Assert.Contains("[MusicButton] \"On\"\n  \"Sound effects\"\n  [SoundEffectsButton] \"Off\"\n  \"Notifications\"\n  [NotificationsButton] \"Off\"\n"
				+ "  \"Everyplay\"\n  [EveryplayButton] \"Off\"\n  \"Lane centring\"\n  [AutoLaneCentreButton] \"Off\"\n", Game.Canvas("UI_Popup_Options"));
		}

		[Fact]
		public void TheOptionsKeptOnTheDeviceAreAppliedWhenTheGameStarts()
		{
			// The device callback presets PlayerPrefs, as a phone with earlier settings would have
			// them; the sound effects key is left unset.
			DiContainer container = BootToHideout(device: () =>
			{
				PlayerPrefs.SetInt(OptionsSettingsData.PrefsKey_Music, 0);
				PlayerPrefs.SetInt(OptionsSettingsData.PrefsKey_Notifications, 0);
				PlayerPrefs.SetInt(OptionsSettingsData.PrefsKey_AutoLaneCentre, 0);
				PlayerPrefs.SetFloat(OptionsSettingsData.PrefsKey_GearShiftInput, 0.05f);
			});
			UserAccount account = container.Resolve<UserAccount>();

			Assert.Equal(0f, AudioStandIn.CategoryVolume("Music"));
			// Sound effects have no preset key and come out at full volume.
			Assert.Equal(1f, AudioStandIn.CategoryVolume("SFX"));
			Assert.False(UTNotifications.Manager.Instance.NotificationsEnabled());
			Assert.False(account.OptionsSettings.AutoLaneCentre);
			Assert.Equal(0.05f, account.OptionsSettings.GearShiftInputCompensation);
			OpenOptions();
			Assert.Contains("[MusicButton] \"Off\"\n  \"Sound effects\"\n  [SoundEffectsButton] \"On\"\n  \"Notifications\"\n  [NotificationsButton] \"Off\"\n",
				Game.Canvas("UI_Popup_Options"));
		}

		[Fact]
		public void APlayerWithFacebookConnectsFromTheOptionsTakesTheFacebookNameAndDisconnectsAgain()
		{
			DiContainer container = BootToHideout();
			UserAccount account = container.Resolve<UserAccount>();
			// the player has logged in to Facebook on this phone before (the SDK then logs in again without asking); the server
			// links the Facebook account to this device's player
			Server.SetAnswer("FacebookConnectRequest", "{\"userId\": \"5c1e2a7f0b3d4e0017a9c001\", \"newPlayer\": false}");
			Facebook.Unity.FB.StandIn.LogIn("4711", "Maxine", "Maxine Crash");
			Facebook.Unity.FB.LogOut();
			OpenOptions();

			Assert.True(Phone.Tap("FacebookButton"));
			// Waits for all three at once: the Disconnect label, input back on the popup, and the
			// account name taken from the short name passed to the login.
			Assert.True(Player.RunUntil(() => Game.Canvas("UI_Popup_Options").Contains("[FacebookButton] \"Disconnect\"") && Game.Interactable("UI_Popup_Options")
				&& account.PlayerName == "Maxine", 10f));
			GameSparks.Core.GSData connect = Server.Sent("FacebookConnectRequest").Single();
			// The connect carries the SDK's current access token and asks with errorOnSwitch set.
			Assert.Equal(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, connect.GetString("accessToken"));
			Assert.True(connect.GetBoolean("errorOnSwitch"));
			Assert.Equal("Maxine", Server.Sent("ChangePlayerName").Single().GetString("NewName"));
			// Two account details requests so far; the disconnect below brings the count to four.
			Assert.Equal(2, Server.Sent("AccountDetailsRequest").Count);

			Assert.True(Phone.Tap("FacebookButton"));
			Assert.True(Player.RunUntil(() => Game.Canvas("UI_Popup_Options").Contains("[FacebookButton] \"Connect\"") && Game.Interactable("UI_Popup_Options"), 10f));
			Assert.False(Facebook.Unity.FB.IsLoggedIn);
			Assert.Equal("FB", Server.Sent("SocialDisconnectRequest").Single().GetString("systemId"));
			// Disconnecting authenticates the device again, so the device authentication count
			// reaches two.
			Assert.Equal(2, Server.Sent("DeviceAuthenticationRequest").Count);
			Assert.Equal(4, Server.Sent("AccountDetailsRequest").Count);
		}

		// The player's Facebook account belongs to another player's game: the connect from the options shows the mismatch
		// popup with both accounts' currencies.
		static DiContainer ShowAccountMismatch()
		{
			DiContainer container = BootToHideout();
			// The answer is keyed by the request's errorOnSwitch. When it is true, the server
			// replies with an already-linked error and the other player's summary. When it is
			// absent, the plain linked-user answer is returned, which the switch below uses.
			Server.SetAnswer("FacebookConnectRequest", "{\"$errorOnSwitch\": {"
				+ "\"True\": {\"error\": {\"accessToken\": \"ACCOUNT_ALREADY_LINKED\"}, \"switchSummary\": {\"id\": \"5c1e2a7f0b3d4e0017a9c002\", \"displayName\": \"Maxine\"}},"
				+ "\"\": {\"userId\": \"5c1e2a7f0b3d4e0017a9c002\", \"newPlayer\": false}}}");
			// These are the other account's currencies, shown in the popup's Facebook column.
			Server.SetAnswer("OtherAccountDetails", "{\"scriptData\": {\"SoftCurrency\": 7000, \"HardCurrency\": 90}}");
			Facebook.Unity.FB.StandIn.LogIn("4711", "Maxine", "Maxine Crash");
			Facebook.Unity.FB.LogOut();
			OpenOptions();
			Assert.True(Phone.Tap("FacebookButton"));
			Assert.True(Player.RunUntil(() => Game.Interactable("UI_Popup_AccountMismatch"), 10f));
			// The other account's details are requested by the ID from the switch summary.
			Assert.Equal("5c1e2a7f0b3d4e0017a9c002", Server.Sent("OtherAccountDetails").Single().GetString("playerID"));
			// This device's column shows the boot account's 500 soft and 20 hard currency, beside
			// the other account's 7000 and 90.
			Assert.Equal("== UI_Popup_AccountMismatch ==\n  \"Another account\"\n  \"This Facebook account already has a game. Which one do you keep?\"\n"
				+ "  \"This device\"\n  \"500\"\n  \"20\"\n  \"Facebook\"\n  \"7000\"\n  \"90\"\n"
				+ "  [KeepLocalButton] \"Keep this one\"\n  [KeepFacebookButton] \"Switch to Facebook's\"\n", Game.Canvas("UI_Popup_AccountMismatch"));
			return container;
		}

		[Fact]
		public void OnAnAccountMismatchThePlayerKeepsThisDevicesAccountAndFacebookIsLoggedOut()
		{
			DiContainer container = ShowAccountMismatch();

			Assert.True(Phone.Tap("KeepLocalButton"));
			// Keeping the local account closes the mismatch popup and gives input back to the
			// options.
			Assert.True(Player.RunUntil(() => Game.Canvas("UI_Popup_AccountMismatch") == "" && Game.Interactable("UI_Popup_Options"), 10f));
			Assert.False(Facebook.Unity.FB.IsLoggedIn);
			// No second connect is sent, so the soft currency stays at this device's 500.
			Assert.Single(Server.Sent("FacebookConnectRequest"));
			Assert.Equal(500, container.Resolve<UserAccount>().Currency.SoftCurrency);
			Assert.Contains("[FacebookButton] \"Connect\"", Game.Canvas("UI_Popup_Options"));
		}

		[Fact]
		public void OnAnAccountMismatchThePlayerSwitchesToTheFacebookAccountsGame()
		{
			DiContainer container = ShowAccountMismatch();
			// After the switch, the account details come back with the other account's currencies,
			// swapped into the standard answer's text.
			Server.SetAnswer("AccountDetailsRequest", Game.Answer("Requests", "AccountDetailsRequest")
				.Replace("\"SoftCurrency\": 500, \"HardCurrency\": 20", "\"SoftCurrency\": 7000, \"HardCurrency\": 90"));

			Assert.True(Phone.Tap("KeepFacebookButton"));
			Assert.True(Player.RunUntil(() => Game.Canvas("UI_Popup_AccountMismatch") == "" && Game.Interactable("UI_Popup_Options"), 10f));
			// The second connect omits errorOnSwitch, so the server gives the plain answer that
			// links the Facebook account.
			Assert.Null(Server.Sent("FacebookConnectRequest")[1].GetBoolean("errorOnSwitch"));
			Assert.True(Facebook.Unity.FB.IsLoggedIn);
			Assert.Equal(7000, container.Resolve<UserAccount>().Currency.SoftCurrency);
			Assert.Contains("[FacebookButton] \"Disconnect\"", Game.Canvas("UI_Popup_Options"));
			// The top bar's gold shows the switched account's hard currency of 90.
			Assert.Contains("[GoldButton] \"90\"", Game.Canvas("UI_Topbar"));
		}

		// A player with this progress in the lightweight district's campaign and a level to claim closes the level-up popup.
		static DiContainer BootToLevelUp(int lightProgress)
		{
			// The details are edited as text: the level claim flag is turned on and the light
			// class's main progress is set. Each search string must match the standard answer
			// exactly, or Replace leaves it unchanged.
			DiContainer container = BootToHideout(details => details.Replace("\"LevelCanClaim\": false", "\"LevelCanClaim\": true")
				.Replace("\"WeightClass\": \"Light\", \"MainLocationProgress\": 0", "\"WeightClass\": \"Light\", \"MainLocationProgress\": " + lightProgress));
			Assert.True(Player.RunUntil(() => Game.Interactable("UI_Popup_LevelUp"), 5f));
			// Button0 closes the level-up popup, after which the rate-me popup may follow.
			Assert.True(Phone.Tap("Button0"));
			return container;
		}

		[Fact]
		public void AfterALevelUpTheRateMePopupAsksAndRatingNowOpensTheStorePageAndTellsTheServer()
		{
			// A progress of 15 asks for a rating; the test below finds no ask at 14.
			DiContainer container = BootToLevelUp(15);

			Assert.True(Player.RunUntil(() => Game.Interactable("UI_Popup_3ButtonText"), 5f));
			Assert.Equal("== UI_Popup_3ButtonText ==\n  \"Enjoying Crashers?\"\n  \"Please take a moment to rate the game.\"\n"
				+ "  [Button0] \"No thanks\"\n  [Button1] \"Later\"\n  [Button2] \"Rate now\"\n", Game.Canvas("UI_Popup_3ButtonText"));
			Assert.True(Phone.Tap("Button2"));
			Assert.True(Player.RunUntil(() => Game.Canvas("UI_Popup_3ButtonText") == "" && Game.Interactable("UI_Hideout_Overview"), 5f));
			GameSparks.Core.GSData rated = Server.Sent("RatedApp").Single();
			// Response is the YES enum value as a long, and FromDaily is 0 for an ask that follows
			// a level-up.
			Assert.Equal((long)UserRatedEnum.YES, rated.GetLong("Response"));
			Assert.Equal(0, rated.GetLong("FromDaily"));
			Assert.Equal((int)UserRatedEnum.YES, container.Resolve<UserAccount>().UserHasRatedApp);
			// Rate now opens the store page exactly once.
			Assert.Equal("https://play.google.com/store/apps/details?id=com.quavetix.crashers", Player.OpenedURLs.Single());
		}

		[Fact]
		public void ThePlayerIsNotAskedToRateBeforeFifteenRacesNorAgainOnceAnswered()
		{
			BootToLevelUp(14);
			// At 14, no rate-me popup appears within two seconds of play time.
			Player.Run(2f);
			Assert.Equal("", Game.Canvas("UI_Popup_3ButtonText"));

			DiContainer container = BootToLevelUp(15);
			Assert.True(Player.RunUntil(() => Game.Interactable("UI_Popup_3ButtonText"), 5f));
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => Game.Canvas("UI_Popup_3ButtonText") == "", 5f));
			// No thanks sends NO and opens no page.
			Assert.Equal((long)UserRatedEnum.NO, Server.Sent("RatedApp").Single().GetLong("Response"));
			Assert.Empty(Player.OpenedURLs);
			UserAccount account = container.Resolve<UserAccount>();
			// With the once-per-session flag cleared, only the stored answer can block a new ask,
			// so a false ShouldShowRateMe shows that the answer alone stops it.
			account.ShownRateThisSession = false;
			Assert.False(new UI_RateMe(container.Resolve<IPopupSystem>(), account, container.Resolve<Happy.Messages.IHappyMessengerHub>()).ShouldShowRateMe());
		}

		[Fact]
		public void ANotificationThePlayerOpensIsToldToTheServerUnlessNotificationsAreOff()
		{
			BootToHideout();
			var data = new Dictionary<string, string> { { "metrics_id", "daily_bonus_ready" } };

			// Deliver's last argument marks whether the player opened the notification; one that
			// was not opened sends nothing.
			Assert.True(UTNotifications.Manager.StandIn.Deliver(new UTNotifications.ReceivedNotification("Crashers", "Your bonus is ready", 1, data), false));
			Player.Run(1f);
			Assert.Empty(Server.Sent("NotificationReceived"));
			Assert.True(UTNotifications.Manager.StandIn.Deliver(new UTNotifications.ReceivedNotification("Crashers", "Your bonus is ready", 1, data), true));
			Assert.True(Player.RunUntil(() => Server.Sent("NotificationReceived").Count == 1, 5f));
			GameSparks.Core.GSData sent = Server.Sent("NotificationReceived").Single();
			Assert.Equal("daily_bonus_ready", sent.GetString("NotificationID"));
			// The clicked flag reaches the server as the text "True".
			Assert.Equal("True", sent.GetString("Clicked"));
			Assert.Equal("stand-in-session", sent.GetString("SessionId"));

			OpenOptions();
			Assert.True(Phone.Tap("NotificationsButton"));
			CloseOptions();
			// After notifications are turned off and kept by closing the options, Deliver returns
			// false.
			Assert.False(UTNotifications.Manager.StandIn.Deliver(new UTNotifications.ReceivedNotification("Crashers", "Your bonus is ready", 1, data), true));
		}

		[Fact]
		public void ADistrictFullyOwnedOffersToShareItOnTheZoneMap()
		{
			BootToHideout();
			// The zone data now shows the light district's ownership rising from 98 to 100.
			Server.SetAnswer("GetZonesData", Game.Answer("Events", "GetZonesData")
				.Replace("\"WeightClass\": \"Light\", \"MainLocationProgress\": 0, \"CurrentOwnership\": 0, \"PreviousOwnership\": 0",
					"\"WeightClass\": \"Light\", \"MainLocationProgress\": 0, \"CurrentOwnership\": 100, \"PreviousOwnership\": 98"));
			// The race button opens the zone map, where the share offer appears.
			Assert.True(Phone.Tap("RaceButton"));

			Assert.True(Player.RunUntil(() => Game.Interactable("UI_Popup_ShareZone"), 20f));
			Player.Frame();
			Assert.Equal("== UI_Popup_ShareZone ==\n  \"District dominated!\"\n  [ShareButton] \"Share\"\n  [CloseButton] \"Close\"\n", Game.Canvas("UI_Popup_ShareZone"));
			Assert.Contains("\"100%\"", Game.Canvas("UI_ZoneMap"));
			// the phone's share sheet gets the district's picture
			Assert.True(Phone.Tap("ShareButton"));
			// Sharing writes the district's picture as a JPEG under the persistent data path.
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "FB-Crashers-Share-MaxZoneOwnership.jpg")));
			Assert.True(Phone.Tap("CloseButton"));
			Assert.True(Player.RunUntil(() => Game.Canvas("UI_Popup_ShareZone") == "" && Game.Interactable("UI_ZoneMap"), 5f));
		}
	}
}
