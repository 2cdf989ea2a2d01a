using System.Linq;
using Crashers.GameStates;
using Crashers.GameStates.Menu;
using GameSparks.StandIn;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	// The start: the boot scene (Views/Boot.json) run on the stand-ins, played on the phone.
	public class StartTests
	{
		/// <summary>
		/// Types a valid name and confirms it. It then waits up to 30 seconds of play for both the
		/// root state and the current state to be the hideout overview, so a start that stalls
		/// fails the calling test here.
		/// </summary>
		static DiContainer BootToHideout()
		{
			DiContainer container = Game.BootToNamePrompt();
			Assert.True(Phone.Type("PlayerNameInputField", "Max"));
			Assert.True(Phone.Tap("OkButton"));
			Assert.True(Player.RunUntil(() => HideoutStateId.Overview.Equals(Game.RootState(container)) && Game.At(container, HideoutStateId.Overview), 30f));
			return container;
		}

		[Fact]
		public void ANewPlayerNamedOnTapToStartReachesTheHideoutOverviewWithTheAccountsCurrenciesInTheTopBar()
		{
			DiContainer container = BootToHideout();

			UserAccount account = container.Resolve<UserAccount>();
			Assert.Equal("Max", account.PlayerName);
			Assert.Equal("Max", Server.Sent("ChangePlayerName").Single().GetString("NewName"));
			Assert.True(container.Resolve<IUnlockSystem<UnlockId>>().IsUnlocked(UnlockId.PlayerNameSet));
			string screen = Phone.Screen();
			Assert.Contains("== UI_Hideout_Overview ==", screen);
			// The 500 and 20 in the top bar are the currencies in the stock AccountDetailsRequest
			// answer. The next test shows this by replacing exactly those values.
			Assert.Contains("[CurrencyButton] \"500\"", screen);
			Assert.Contains("[GoldButton] \"20\"", screen);
			Assert.DoesNotContain("UI_TapToContinue", screen);
			Assert.DoesNotContain("UI_Main", screen);
		}

		[Fact]
		public void TheBootLogsInToGameSparksFetchesTheBalanceDataAndFillsTheAccountFromTheAccountDetails()
		{
			DiContainer container = Game.Boot(() => Server.SetAnswer("AccountDetailsRequest", Game.Answer("Requests", "AccountDetailsRequest")
				.Replace("\"SoftCurrency\": 500, \"HardCurrency\": 20", "\"SoftCurrency\": 1234, \"HardCurrency\": 56")));

			Assert.True(Player.RunUntil(() => Game.At(container, GameStateId.TapToStart), 30f));

			// PersistentUnlock and PushRegistrationRequest are left out so that they cannot shift
			// the order. Only the first five of the remaining requests are compared.
			Assert.Equal(new[] { "DeviceAuthenticationRequest", "SendDeviceData", "GetBalanceData", "ListVirtualGoodsRequest", "AccountDetailsRequest" },
				Server.Requests.Select(Server.NameOf).Where(n => n != "PersistentUnlock" && n != "PushRegistrationRequest").Take(5));
			UserAccount account = container.Resolve<UserAccount>();
			Assert.Equal(1234, account.Currency.SoftCurrency);
			Assert.Equal(56, account.Currency.HardCurrency);
			Assert.Equal("TutorialCar", account.CurrentCarId);
			Assert.Equal(100, account.PlayerHealthData.CurrentHealth);
			Assert.Equal(5, account.MultiplayerTickets.Amount);
			Assert.NotNull(container.Resolve<IBalanceDataProvider>().CarBaseValues["TutorialCar"]);
		}

		// Sending the device data: a version the server refuses holds the start at the loading screen; an ordinary
		// failure (a timeout) lets it go on.
		[Theory]
		[InlineData("{\"error\": {\"exception\": \"FRONTENDVERSION_NOT_LATEST\"}}", false)]
		[InlineData("{\"error\": {\"error\": \"timeout\"}}", true)]
		public void AFailedDeviceDataSendHoldsTheStartOnlyForTheVersion(string answer, bool started)
		{
			DiContainer container = Game.Boot(() => Server.SetAnswer("SendDeviceData", answer));

			// In the refused-version case, RunUntil must time out after 30 seconds without
			// reaching TapToStart.
			Assert.Equal(started, Player.RunUntil(() => Game.At(container, GameStateId.TapToStart), 30f));
			// Either way, the device data goes out exactly once, with no resend after the failure.
			Assert.Single(Server.Sent("SendDeviceData"));
		}

		// A change of the player's details sends the new password that the message carries.
		[Fact]
		public void AChangeOfTheUserDetailsSendsTheMessagesPassword()
		{
			DiContainer container = Game.Boot();
			Assert.True(Player.RunUntil(() => Game.At(container, GameStateId.TapToStart), 30f));

			container.Resolve<Happy.Messages.IHappyMessengerHub>().Publish(new ChangeUserDetailsMsg(this) { NewPassword = "s3cret-of-max" });
			Player.Run(1f);

			Assert.Equal("s3cret-of-max", Server.Sent("ChangeUserDetailsRequest").Single().GetString("newPassword"));
		}

		[Fact]
		public void AnEmptyPlayerNameIsRefusedWithAnErrorThatClosesOnItsButtonAndNothingIsSent()
		{
			DiContainer container = Game.BootToNamePrompt();

			// The tap comes with nothing typed, so the name is empty.
			Assert.True(Phone.Tap("OkButton"));
			Player.Run(1f);

			Assert.Empty(Server.Sent("ChangePlayerName"));
			Assert.Equal(GameStateId.TapToStart, Game.RootState(container));
			Assert.Contains("PlayerNameInputField: input \"\"", Phone.Screen());
			Assert.Contains("== UI_Popup_1ButtonText ==\n  \"Error\"\n  \"Please enter a name.\"", Phone.Screen());
			Assert.False(container.Resolve<IUnlockSystem<UnlockId>>().IsUnlocked(UnlockId.PlayerNameSet));

			// Button0 is the popup's one button, and tapping it should close the error.
			Assert.True(Phone.Tap("Button0"));
			Player.Run(1f);
			Assert.DoesNotContain("Please enter a name.", Phone.Screen());
		}
	}
}
