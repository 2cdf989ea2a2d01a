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
			return PopupTests.BootToHideout(details =>
			{
				details = details.Replace("\"Unlocks\": [\"PlayerNameSet\"]",
					"\"Unlocks\": [\"PlayerNameSet\", \"ShowCarAllowed\", \"UpgradeTutorialDone\", \"FirstRaceTutorialFinished\"]");
				return account != null ? account(details) : details;
			}, device);
		}

		static string Canvas(string name)
		{
			string screen = Phone.Screen();
			int start = screen.IndexOf("== " + name + " ==\n");
			if (start < 0)
				return "";
			int end = screen.IndexOf("== ", start + name.Length + 6);
			return end < 0 ? screen.Substring(start) : screen.Substring(start, end - start);
		}

		static bool Interactable(string name)
		{
			GameObject popup = GameObject.Find(name);
			return popup != null && popup.GetComponent<CanvasGroup>().interactable;
		}

		static void OpenOptions()
		{
			Assert.True(Phone.Tap("OptionsButton"));
			Assert.True(Player.RunUntil(() => Interactable("UI_Popup_Options"), 5f));
		}

		static void CloseOptions()
		{
			Assert.True(Phone.Tap("CloseButton"));
			Assert.True(Player.RunUntil(() => Canvas("UI_Popup_Options") == "" && Interactable("UI_Hideout_Overview"), 5f));
		}

		[Fact]
		public void ThePlayerSwitchesTheOptionsCalibratesTheGearShiftTimingAndTriesFacebookAndTheOptionsAreKeptAndApplied()
		{
			DiContainer container = BootToHideout();
			UserAccount account = container.Resolve<UserAccount>();
			Assert.Equal(1f, AudioStandIn.CategoryVolume("Music"));

			OpenOptions();
			Assert.Equal(GameStateId.GenericPopup, container.Resolve<IGameStateMachine<GameStateId>>().CurrentStateId);
			Assert.Equal("== UI_Popup_Options ==\n  \"Options\"\n  \"Support ID: 5c1e2a7f0b3d4e0017a9c001\"\n  \"Music\"\n  [MusicButton] \"On\"\n"
				+ "  \"Sound effects\"\n  [SoundEffectsButton] \"On\"\n  \"Notifications\"\n  [NotificationsButton] \"On\"\n"
				+ "  \"Everyplay\"\n  [EveryplayButton] \"On\"\n  \"Lane centring\"\n  [AutoLaneCentreButton] \"On\"\n"
				+ "  \"Gear shift timing\"\n  [GearShiftButton] \"Calibrate\"\n  \"Facebook\"\n  [FacebookButton] \"Connect\"\n"
				+ "  [CreditsButton] \"Credits\"\n  [CloseButton] \"Close\"\n", Canvas("UI_Popup_Options"));

			// music off: the music is silent; and back on
			Assert.True(Phone.Tap("MusicButton"));
			Assert.Contains("[MusicButton] \"Off\"", Canvas("UI_Popup_Options"));
			Assert.Equal(0f, AudioStandIn.CategoryVolume("Music"));
			Assert.True(Phone.Tap("MusicButton"));
			Assert.Contains("[MusicButton] \"On\"", Canvas("UI_Popup_Options"));
			Assert.Equal(1f, AudioStandIn.CategoryVolume("Music"));

			// the other options off: sound effects silent (the music plays on), notifications disabled on the device
			foreach (string button in new[] { "SoundEffectsButton", "NotificationsButton", "EveryplayButton", "AutoLaneCentreButton" })
			{
				Assert.True(Phone.Tap(button));
				Assert.Contains("[" + button + "] \"Off\"", Canvas("UI_Popup_Options"));
			}
			Assert.Equal(0f, AudioStandIn.CategoryVolume("SFX"));
			Assert.Equal(0f, AudioStandIn.CategoryVolume("UI"));
			Assert.Equal(1f, AudioStandIn.CategoryVolume("Music"));
			Assert.False(UTNotifications.Manager.Instance.NotificationsEnabled());
			Assert.False(account.OptionsSettings.AutoLaneCentre);
			Assert.False(container.Resolve<IEveryplayHandler>().AllowEveryplayService);

			// the gear shift timing: six counts, each Shift! tapped a tenth of a second late
			Assert.True(Phone.Tap("GearShiftButton"));
			Player.Frame();
			Assert.Contains("\"Gear shift timing\"\n  \"Before\"\n  \"0.000 ms\"\n  \"Now\"\n  \"-\"\n  [ShiftButton] \"Shift!\"\n  [CalibrateButton] \"Calibrate\"\n",
				Canvas("UI_Popup_Options"));
			Assert.True(Phone.Tap("CalibrateButton"));
			Player.Run(2.7f + 3 * 0.9f + 0.1f);
			for (int count = 1; count <= 6; count++)
			{
				Assert.Contains("\"Calibrating " + count + "/6\"\n  \"Shift!\"", Canvas("UI_Popup_Options"));
				Assert.True(Phone.Tap("ShiftButton"));
				Player.Run(4 * 0.9f);
			}
			Assert.True(Player.RunUntil(() => Canvas("UI_Popup_Options").Contains("\"Calibration done\""), 5f));
			float delay = account.OptionsSettings.GearShiftInputCompensation;
			Assert.InRange(delay, 0.08f - 0.005f, 0.1f + 0.005f);
			Assert.Contains("\"Before\"\n  \"0.000 ms\"\n  \"Now\"\n  \"" + delay.ToString("F3", System.Globalization.CultureInfo.InvariantCulture) + " ms\"\n"
				+ "  [ShiftButton] \"Shift!\"\n  [CalibrateButton] \"Run again\"\n", Canvas("UI_Popup_Options"));
			Assert.True(Phone.Tap("DoneButton"));
			Assert.DoesNotContain("[ShiftButton]", Canvas("UI_Popup_Options"));

			// Facebook: nobody is logged in on this device, the login ends as cancelled; nothing is connected
			Assert.True(Phone.Tap("FacebookButton"));
			Player.Run(1f);
			Assert.False(Facebook.Unity.FB.IsLoggedIn);
			Assert.Empty(Server.Sent("FacebookConnectRequest"));
			Assert.Contains("[FacebookButton] \"Connect\"", Canvas("UI_Popup_Options"));
			Assert.True(Interactable("UI_Popup_Options"));

			// closed: the options are kept on the device and told to the server
			CloseOptions();
			GameSparks.Core.GSData sent = Server.Sent("UpdateOptionsSettings").Single();
			Assert.Equal(new long?[] { 1, 0, 0, 0, 0 }, new[] { "Music", "SoundEffects", "Notifications", "Everyplay", "AutoLaneCentre" }.Select(sent.GetLong));
			Assert.Equal(1, PlayerPrefs.GetInt(OptionsSettingsData.PrefsKey_Music));
			Assert.Equal(0, PlayerPrefs.GetInt(OptionsSettingsData.PrefsKey_EFX));
			Assert.Equal(0, PlayerPrefs.GetInt(OptionsSettingsData.PrefsKey_Notifications));
			Assert.Equal(0, PlayerPrefs.GetInt(OptionsSettingsData.PrefsKey_EveryPlay));
			Assert.Equal(0, PlayerPrefs.GetInt(OptionsSettingsData.PrefsKey_AutoLaneCentre));
			Assert.Equal(delay, PlayerPrefs.GetFloat(OptionsSettingsData.PrefsKey_GearShiftInput));

			// opened again, it shows what was kept
			OpenOptions();
			Assert.Contains("[MusicButton] \"On\"\n  \"Sound effects\"\n  [SoundEffectsButton] \"Off\"\n  \"Notifications\"\n  [NotificationsButton] \"Off\"\n"
				+ "  \"Everyplay\"\n  [EveryplayButton] \"Off\"\n  \"Lane centring\"\n  [AutoLaneCentreButton] \"Off\"\n", Canvas("UI_Popup_Options"));
		}

		[Fact]
		public void TheOptionsKeptOnTheDeviceAreAppliedWhenTheGameStarts()
		{
			DiContainer container = BootToHideout(device: () =>
			{
				PlayerPrefs.SetInt(OptionsSettingsData.PrefsKey_Music, 0);
				PlayerPrefs.SetInt(OptionsSettingsData.PrefsKey_Notifications, 0);
				PlayerPrefs.SetInt(OptionsSettingsData.PrefsKey_AutoLaneCentre, 0);
				PlayerPrefs.SetFloat(OptionsSettingsData.PrefsKey_GearShiftInput, 0.05f);
			});
			UserAccount account = container.Resolve<UserAccount>();

			Assert.Equal(0f, AudioStandIn.CategoryVolume("Music"));
			Assert.Equal(1f, AudioStandIn.CategoryVolume("SFX"));
			Assert.False(UTNotifications.Manager.Instance.NotificationsEnabled());
			Assert.False(account.OptionsSettings.AutoLaneCentre);
			Assert.Equal(0.05f, account.OptionsSettings.GearShiftInputCompensation);
			OpenOptions();
			Assert.Contains("[MusicButton] \"Off\"\n  \"Sound effects\"\n  [SoundEffectsButton] \"On\"\n  \"Notifications\"\n  [NotificationsButton] \"Off\"\n",
				Canvas("UI_Popup_Options"));
		}
	}
}
