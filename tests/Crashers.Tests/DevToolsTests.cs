using System;
using System.IO;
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
	// The developer tools, in a developer build (Resources/Settings.json with DevUIEnabled): the dev menu and its cheats,
	// the automation bot; and the offline balance data (the boot scene's GlobalInstaller.UseOfflineConfigValues).
	public class DevToolsTests
	{
		// A copy of the program's folder (Resources or Views) in the test run's folder, with one file's text replaced.
		static string CopyWith(string folder, string file, string oldText, string newText)
		{
			// The program's folder is read from the test output, and the copy goes under the run's
			// own folder, so the build output and other tests' copies stay unchanged.
			string source = Path.Combine(AppContext.BaseDirectory, folder);
			// Created once per test process; each process gets a new, unique folder.
			string copy = Path.Combine(Game.Folder, folder);
			foreach (string path in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(copy, Path.GetRelativePath(source, path));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				// Overwrites, so a folder copied again in the same run starts from the program's
				// files.
				File.Copy(path, target, true);
			}
			string changed = Path.Combine(copy, file);
			string text = File.ReadAllText(changed);
			// Replace would change nothing if the exact text were missing; failing here keeps a
			// test from running on unchanged settings.
			Assert.Contains(oldText, text);
			File.WriteAllText(changed, text.Replace(oldText, newText));
			return copy;
		}

		// The program's folders as the build has them: a developer build's settings, the boot scene's offline balance data.
		static Action Build(bool devBuild, bool offline = false)
		{
			// This runs as Boot's set-up, after the engine and server reset and before the boot
			// scene loads, so the boot reads the copied folders.
			return () =>
			{
				// Player.ResourcesFolder now points at the copy with the developer UI switched on.
				if (devBuild) Player.ResourcesFolder = CopyWith("Resources", "Settings.json", "\"DevUIEnabled\": false", "\"DevUIEnabled\": true");
				if (offline) Player.ViewsFolder = CopyWith("Views", "Boot.json", "\"UseOfflineConfigValues\": false", "\"UseOfflineConfigValues\": true");
			};
		}

		[Fact]
		public void TheDevMenuOpensOnFourFingersAndItsCurrencyCheatChangesTheAccountAsAnswered()
		{
			// a returning player past the first install (whose tutorials own the hideout while it lasts)
			DiContainer container = Game.BootToHideout(HideoutTests.Account(500), Build(devBuild: true));

			Assert.True(Phone.MultiTouch(4));
			// Waits for the dev state to be out of its transition and for its canvas to exist
			// before any tap.
			Assert.True(Player.RunUntil(() => Game.At(container, GameStateId.DevUIPopup) && GameObject.Find("UI_Dev") != null, 10f));
			Assert.True(Phone.Tap("AddCurrencyButton"));
			UserAccount account = container.Resolve<UserAccount>();
			// The cheat's answer arrives frames later, so the test waits for the account to
			// change.
			Assert.True(Player.RunUntil(() => account.Currency.SoftCurrency != 500, 10f));

			GameSparks.Core.GSData request = Server.Sent("CheatCurrency").Single();
			Assert.Equal("Add", request.GetString("ActionType"));
			Assert.Contains("500000", request.GetString("Currency"));
			// 500 from the account plus the 500000 sent in the cheat request is 500500.
			Assert.Equal(500500, account.Currency.SoftCurrency);
			Assert.Equal(5020, account.Currency.HardCurrency);
			Assert.Contains("[CurrencyButton] \"500500\"", Phone.Screen());

			// the shop tab lists the store's goods; a tap buys one, which the store answers unpaid
			Assert.True(Phone.Tap("ShopTab"));
			Assert.Contains("[PurchaseButton(Clone)] \"Stack of gold (100 gold)\"\n  [PurchaseButton(Clone)] \"Big crate (5000 cash, 50 gold)\"\n", Game.Canvas("UI_Dev"));
			bool unpaid = false;
			container.Resolve<Happy.Messages.IHappyMessengerHub>().Subscribe<PurchaseIAPItemMessage.Failure>(msg => unpaid = true);
			// The store answers this purchase with a Failure message, which sets the flag.
			Assert.True(Phone.Tap("PurchaseButton(Clone)#2"));
			Assert.True(Player.RunUntil(() => unpaid, 10f));
			// No purchase request reached the server, and the hard currency below stays as before.
			Assert.Empty(Server.Sent("GooglePlayBuyGoodsRequest"));
			Assert.Equal(5020, account.Currency.HardCurrency);

			Assert.True(Phone.Tap("CloseButton"));
			// Leaving must end in the menu state with no transition pending before the dev canvas
			// is checked.
			Assert.True(Player.RunUntil(() => Game.At(container, GameStateId.Menu), 10f));
			Assert.DoesNotContain("== UI_Dev ==", Phone.Screen());
			// the hideout's buttons work again
			Game.OpenZoneMap(container);
		}

		[Fact]
		public void TheAutomationBotPlaysItsScriptToItsEndLoggingEachAction()
		{
			// Boot alone, not BootToHideout, because the bot's menu is opened while the boot waits
			// for it.
			DiContainer container = Game.Boot(Build(devBuild: true));
			// Four fingers while the boot waits for the bot: its menu, with the scripts of Resources/AutomationScripts.
			Assert.True(Player.RunUntil(() => Phone.MultiTouch(4) && GameObject.Find("AutomationMenu") != null, 30f));
			Assert.Contains("ScriptDropdown: dropdown \"NewPlayerToHideout(C)\"", Phone.Screen());
			Assert.True(Phone.Tap("StartAutomationButton"));

			UnityEngine.UI.Text log = Automation.Instance.AutomationUI.OutputText;
			Assert.True(Player.RunUntil(() => log.text.Contains("Script finished"), 120f));

			string[] lines = log.text.Split('\n');
			const string story = "Automation: Click Screen: UI_StoryOverlay Button: StoryContinue";
			Assert.Equal(new[] {
				"Automation: Currency awarding message returned - Success",
				"Automation: Input Screen: UI_TapToContinue Button: PlayerNameInputField",
				"Automation: Click Screen: UI_TapToContinue Button: OkButton",
				story, story, story, story },
				lines.Where(line => line.Contains("Currency awarding") || line.Contains(" Button: ")));
			// If the log ends with a line break, Split leaves an empty last element, and the
			// finish line is the one before it.
			Assert.StartsWith("Automation: No actions remaining. Script finished.", lines[lines.Length - 2]);
			UserAccount account = container.Resolve<UserAccount>();
			// The name the bot typed into PlayerNameInputField.
			Assert.Equal("AUTOMATON_1", Server.Sent("ChangePlayerName").Single().GetString("NewName"));
			Assert.Equal(500500, account.Currency.SoftCurrency);
			Assert.True(Game.At(container, HideoutStateId.Overview));
			Assert.True(TutorialEntry.IsTheTutorialRunning("HideoutFirst"));
			Assert.Contains("\"Here she is. Take her out and show the boss what you can do.\"", Phone.Screen());
		}

		[Fact]
		public void TheOfflineModeBootsToTapToStartWithTheLocalBalanceData()
		{
			// The developer UI stays off: only the boot scene's offline flag changes.
			DiContainer container = Game.BootToNamePrompt(Build(devBuild: false, offline: true));

			IBalanceDataProvider balanceData = container.Resolve<IBalanceDataProvider>();
			// With offline values, the local test provider is bound in place of the server's
			// balance data.
			Assert.IsType<BalanceDataTestProvider>(balanceData);
			Assert.Equal(new[] { "DummyCar" }, balanceData.CarBaseValues.Keys);
			Assert.Equal(600, balanceData.WeightclassBalanceData["Middle"].MaxArmor);
			Assert.Equal(100, container.Resolve<UserAccount>().PlayerHealthData.CurrentHealth);
		}
	}
}
