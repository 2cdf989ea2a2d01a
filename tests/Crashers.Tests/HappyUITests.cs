using System.Collections.Generic;
using System.Linq;
using Crashers.GameStates;
using GameSparks.StandIn;
using Happy.Localization;
using Happy.Messages;
using Happy.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	public class HappyUITests
	{
		// A text popup as the popup system shows it: title, message and an OK button, each text a HappyText shown by
		// a LocalizedText; the audio controller prefab beside it.
		const string PopupScene = "[" + Game.SceneContext + @",
			{""name"": ""ClockStoneAudioController"", ""components"": {""Happy.AudioToolkit.AudioController"": {}}},
			{""name"": ""Popup"", ""components"": {""Canvas"": {}, ""Crashers.UIPopupButtonText"": {
				""Title"": ""Popup/Title"", ""Message"": ""Popup/Message"", ""Buttons"": [""Popup/OK""]}},
			 ""children"": [
				{""name"": ""Title"", ""components"": {""Happy.UI.HappyText"": {}, ""Happy.Localization.LocalizedText"": {}}},
				{""name"": ""Message"", ""components"": {""Happy.UI.HappyText"": {}, ""Happy.Localization.LocalizedText"": {}}},
				{""name"": ""OK"", ""components"": {""UnityEngine.UI.Image"": {}, ""Happy.UI.HappyButton"": {}}, ""children"": [
					{""name"": ""Label"", ""components"": {""Happy.UI.HappyText"": {}, ""Happy.Localization.LocalizedText"": {}}}]}]}]";

		static DiContainer LoadScene(string name, string view)
		{
			DiContainer container = Game.LoadScene(name, view);
			// Bound after loading but before the scene's first frame in the test.
			container.Bind<ILocalizationService>().ToSingle<HappyCSVLocalizationService>();
			container.Bind<ILocaTagStorage>().ToSingle<LocaTagStorage>();
			return container;
		}

		static string TextOf(string target)
		{
			return GameObject.Find(target).GetComponent<HappyText>().text;
		}

		[Fact]
		public void APopupShowsItsLocalisedMessageWithTheLocaTagValueAndFollowsTheTag()
		{
			DiContainer container = LoadScene("SponsorPopup", PopupScene);
			var hub = new HappyMessengerHub();
			container.Bind<IHappyMessengerHub>().ToInstance(hub);
			var audio = new AudioController(null, hub);
			container.Bind<IAudioController>().ToInstance(audio);
			// The hub and audio controller are bound before this first frame.
			Player.Frame();
			// The audio object exists only after the frame, so it is handed over here.
			audio.AudioControllerGO = GameObject.Find("ClockStoneAudioController");
			var opened = new List<PopupOpenMessage>();
			hub.Subscribe<PopupOpenMessage>(msg => opened.Add(msg));

			// as the dark web does when the player picks a sponsor while another one is active
			var tags = container.Resolve<ILocaTagStorage>();
			// The tag is set before Init so the message is filled with its value.
			tags.SetLocaTag("SPONSOR", "Crash Cola");
			var popup = GameObject.Find("Popup").GetComponent<UIPopupButtonText>();
			popup.Init(new PopupInfo
			{
				Type = PopupInfo.PopupType.Normal,
				TitleId = "UI_DWeb_Powerup_Already_Active_Title",
				MessageId = "UI_Dweb_Sponsor_Already_Active_Desc",
				PopupButtonTextIds = new List<string> { "UI_OK" }
			});

			Assert.Equal("Already active", TextOf("Title"));
			Assert.Equal("Crash Cola is already your sponsor.", TextOf("Message"));
			Assert.Equal("OK", TextOf("OK/Label"));
			Assert.Single(opened);
			Assert.Equal(new[] { "UI_Window_Slide_In" }, Happy.AudioToolkit.AudioController.StandIn.Played);

			// Changing the tag alone updates the shown text, with no second Init.
			tags.SetLocaTag("SPONSOR", "Nitro Burgers");
			Assert.Equal("Nitro Burgers is already your sponsor.", TextOf("Message"));
		}

		// The boot, told by the server that it is in maintenance, shows the server's title and body on the boot screen's
		// version error overlay; its Continue asks again and the boot goes on once the answer is normal. Told that the
		// version is outdated, it offers the update: OK opens the store page (unless the button is disabled).
		[Fact]
		public void TheVersionErrorOverlayShowsTheServersMaintenanceAndTheOutdatedVersion()
		{
			// Read before Boot so the normal answer can be restored after the maintenance answer.
			string normal = Game.Answer("Events", "SendDeviceData");
			DiContainer container = Game.Boot(() => Server.SetAnswer("SendDeviceData", @"{""scriptData"": {""Maintenance"": true, ""MaintenanceMessage"":
				{""messageTitle"": {""English"": ""Back soon""}, ""messageBody"": {""English"": ""New cars at noon.""}}}}"));
			Assert.True(Player.RunUntil(() => Game.OnScreen("  \"Back soon\"\n  \"New cars at noon.\"\n  [VersionErrorButton] \"Continue\"\n"), 10f));
			// Two seconds pass and there is still one request: the overlay does not ask again by
			// itself.
			Player.Run(2f);
			Assert.Single(Server.Sent("SendDeviceData"));

			Server.SetAnswer("SendDeviceData", normal);
			Assert.True(Phone.Tap("VersionErrorButton"));
			Assert.True(Player.RunUntil(() => Game.At(container, GameStateId.TapToStart), 30f));
			// Continue made exactly one more request.
			Assert.Equal(2, Server.Sent("SendDeviceData").Count);
			Assert.DoesNotContain("Back soon", Phone.Screen());

			Game.Boot(() => Server.SetAnswer("SendDeviceData", @"{""error"": {""exception"": ""FRONTENDVERSION_NOT_LATEST""}}"));
			Assert.True(Player.RunUntil(() => Game.OnScreen("  \"Update available\"\n"), 10f));
			Assert.True(Phone.Tap("VersionErrorButton"));
			Assert.Equal("market://details?id=com.quavetix.crashers", Player.OpenedURLs.Single());

			GameObject.Find("VersionErrorButton").GetComponent<HappyButton>().DisableButton();
			// Tapping the label of a disabled button opens no second page.
			Assert.True(Phone.Tap("VersionErrorButton/Label"));
			Assert.Single(Player.OpenedURLs);
		}
	}
}
