/*
 * Drives the arena end to end through taps and waits. Each test boots a returning player to the
 * hideout with edited account details, opens the zone map and taps the arena location. It then
 * waits with Player.RunUntil for the arena, or for a popup the arena raises, before tapping
 * further. Assertions read three things: the screen's text dump, the requests the game sent to the
 * server, and the account resolved from the same container. Server answers are replaced with
 * Server.SetAnswer before the request they shape is sent. Static arena and zone map fields are
 * cleared around every test, so no test inherits another's data.
 */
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
	// The arena: from the zone map's arena location to the ladder of the player's weight class (the server's answer: the
	// ladder's progress, the player's tickets, three opponents), tickets bought with gold, a ladder race started against the
	// chosen opponent; the ladder won: its mystery crate.
	public class ArenaTests : System.IDisposable
	{
		// The arena keeps the server's last ladder data for a few minutes, and the zone map the location it was left for:
		// each test starts, and leaves, as a new game.
		public ArenaTests()
		{
			// xUnit builds a new instance for each fact and disposes it afterwards, so clearing
			// here and in Dispose resets the static state before and after every test, including
			// one that fails partway.
			Dispose();
		}

		public void Dispose()
		{
			// A ladder answer left from another test could let the arena skip its request, which
			// would break the Single() checks on GetMultiplayerLadderData.
			ArenaLoadingState.LastMultiplayerData = null;
			// Without this, the zone map would reopen on the zone and location the previous test
			// left rather than where the booted account places it.
			ZoneMapState.PreSelectedZoneId = null;
			ZoneMapState.PreSelectedRaceLocation = null;
		}

		// A named returning player past the hideout's tutorials, with the lightweight arena open and this much gold, taps
		// Race in the hideout and the arena's location on the zone map.
		static DiContainer BootToArena(int gold = 20)
		{
			// The Replace calls need the account JSON's exact text. If a pattern does not match,
			// the account silently keeps its defaults and only later canvas or currency asserts
			// fail. For example, gold 2 turns "HardCurrency": 20} into "HardCurrency": 2}.
			DiContainer container = Game.BootToHideout(details => Game.PastTheTutorials(details, ", \"LightMultiplayerUnlocked\", \"ArenaIntroDone\"")
				.Replace("\"CurrentZoneId\": \"Light\",", "\"CurrentZoneId\": \"Light\", \"PlayerName\": \"Max\",")
				.Replace("\"HardCurrency\": 20}", "\"HardCurrency\": " + gold + "}"));
			Game.OpenZoneMap(container);
			// Asserting the tap makes the helper fail here if the arena location could not be
			// tapped.
			Assert.True(Phone.Tap("Light/MultiplayerLocation"));
			return container;
		}

		static bool InArena(DiContainer container)
		{
			IGameStateMachine<ArenaStateId> arena = container.Resolve<IGameStateMachine<ArenaStateId>>();
			// The arena counts as ready only when all four hold: the Overview state, no transition
			// running, no UI_Popup_ view anywhere in the dump, and the arena canvas taking input.
			// Checking the state alone could let later taps land mid-transition or under a popup.
			return arena.CurrentStateId == ArenaStateId.Overview && !arena.IsInTransition && !Phone.Screen().Contains("UI_Popup_")
				&& Game.Interactable("UI_Arena");
		}

		static bool Selected(string opponent)
		{
			// The opponent's active Selected child marks it as the chosen one. GameObject.Find
			// returns null when no active object has the name, so a missing opponent ends in an
			// exception here.
			return GameObject.Find(opponent).transform.Find("Selected").gameObject.activeSelf;
		}

		static bool Trophy(int number)
		{
			// Trophies are numbered from 1, and one counts as reached when its Filled child is
			// active.
			return GameObject.Find("Trophy" + number).transform.Find("Filled").gameObject.activeSelf;
		}

		[Fact]
		public void ThePlayerOpensTheArenaSeesTheLadderAndItsOpponentsBuysATicketAndStartsALadderRace()
		{
			DiContainer container = BootToArena();
			UserAccount account = container.Resolve<UserAccount>();
			Assert.True(Player.RunUntil(() => InArena(container), 30f));

			// the ladder of the player's zone, as answered: its progress (the first trophy reached), two tickets, three opponents
			Assert.Equal("Light", Server.Sent("GetMultiplayerLadderData").Single().GetString("LadderId"));
			// The menu machine records the arena separately from the arena's own machine that
			// InArena checks.
			Assert.Equal(MenuStateId.Arena, container.Resolve<IGameStateMachine<MenuStateId>>().CurrentStateId);
			Assert.Equal(2, account.MultiplayerTickets.Amount);
			Assert.Equal(3, account.PossibleMultiplayerOpponenets.Count);
			// The whole canvas is compared as text, so every label, its order and each bracketed
			// button name must match. The name and the 2 tickets come from the edited account and
			// the default ladder answer.
			Assert.Equal("== UI_Arena ==\n  \"Arena\"\n  \"Lightweight ladder\"\n  \"Tickets\"\n  \"2\"\n  \"00:00:00\"\n  [TicketsButton] \"+\"\n"
				+ "  \"Ladder reward\"\n  \"5 Gold\"\n"
				+ "  [Opponent0] \"Rusty\" \"Hawk\" \"IF:1400    Easy\" \"300\"\n"
				+ "  [Opponent1] \"Dusty\" \"Eagle\" \"IF:1800    Normal\" \"300\"\n"
				+ "  [Opponent2] \"Crusher\" \"Eagle\" \"IF:2100    Hard\" \"300\"\n"
				+ "  \"Max\"\n  \"Hawk\"\n  \"IF:1784\"\n  [PUPBank] \"Power-up bank\"\n  [CrashButton] \"Crash!\"\n", Game.Canvas("UI_Arena"));
			// The first trophy is given up to 2 seconds to fill; the second is checked right after
			// and must still be empty for a progress of one trophy.
			Assert.True(Player.RunUntil(() => Trophy(1), 2f));
			Assert.False(Trophy(2));
			// Before any tap, the third opponent is the selected one.
			Assert.True(Selected("Opponent2"));

			// a ticket bought with gold: the server's tickets and currencies, the arena's count
			Assert.True(Phone.Tap("TicketsButton"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("== UI_Popup_Arena_BuyTickets =="), 5f));
			Assert.Equal("== UI_Popup_Arena_BuyTickets ==\n  \"Arena tickets\"\n  \"Buy an arena ticket with gold?\"\n  [Button0] \"Buy\"\n  [Button1] \"Nah\"\n",
				Game.Canvas("UI_Popup_Arena_BuyTickets"));
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => InArena(container), 10f));
			// The purchase is sent as BuyMPTicket naming the currency. The 20 gold drops to 15, so
			// this ticket cost 5.
			Assert.Equal("HardCurrency", Server.Sent("BuyMPTicket").Single().GetString("CurrencyId"));
			Assert.Equal(3, account.MultiplayerTickets.Amount);
			Assert.Equal(15, account.Currency.HardCurrency);
			// The account updates before the canvases redraw, so the arena and top bar texts are
			// polled rather than read once.
			Assert.True(Player.RunUntil(() => Game.Canvas("UI_Arena").Contains("  \"Tickets\"\n  \"3\"\n"), 5f));
			Assert.True(Player.RunUntil(() => Game.Canvas("UI_Topbar").Contains("[GoldButton] \"15\""), 5f));

			// the second opponent chosen and crashed: the ladder race selected on the server, then the race
			Assert.True(Phone.Tap("Opponent1"));
			Assert.True(Selected("Opponent1"));
			// Selection is exclusive: tapping Opponent1 clears Opponent2.
			Assert.False(Selected("Opponent2"));
			Assert.True(Phone.Tap("CrashButton"));
			// The versus screen's Continue button is waited for before the sent SelectRace is
			// read.
			Assert.True(Player.RunUntil(() => Game.Canvas("UI_Versus").Contains("[ContinueButton] \"Continue\"\n"), 30f));
			GameSparks.Core.GSData selectRace = Server.Sent("SelectRace").Single();
			// Select(selectRace.GetString) reads the three fields in the listed order.
			Assert.Equal(new[] { "MultiplayerLocation", "Light", "Light_MPVeryHard" }, new[] { "LocationId", "ZoneId", "RaceId" }.Select(selectRace.GetString));
			// OpponentIndex counts from zero, so 1 is the tapped Opponent1.
			Assert.Equal(1, selectRace.GetInt("OpponentIndex"));
			Assert.Contains("\"Pilot: Dusty\"\n  \"Eagle\"\n  \"IF: 1800\"\n", Game.Canvas("UI_Versus"));
			Assert.True(Phone.Tap("ContinueButton"));
			IGameStateMachine<GameStateId> game = container.Resolve<IGameStateMachine<GameStateId>>();
			// The race must be entered and its transition finished, up to 30 seconds.
			Assert.True(Player.RunUntil(() => game.CurrentStateId == GameStateId.Race && !game.IsInTransition, 30f));
			Assert.Equal("Light_MPVeryHard", account.SelectedRaceData.RaceId);
		}

		[Fact]
		public void AfterALadderRaceTheResultReturnsToTheArenaWhoseBackButtonLeavesForTheZoneMap()
		{
			DiContainer container = BootToArena();
			Assert.True(Player.RunUntil(() => InArena(container), 30f));
			Assert.True(Phone.Tap("CrashButton"));
			// The race started by Crash is driven through RaceRun until its Result state, with up
			// to 60 seconds allowed.
			var run = new RaceRun(container);
			run.Launch();
			Assert.True(Player.RunUntil(() => run.At(RaceStateId.Result), 60f));
			// Because the tap runs inside RunUntil, it is retried every step until it returns
			// true.
			Assert.True(Player.RunUntil(() => Phone.Tap("Continue"), 30f));

			Assert.True(Player.RunUntil(() => InArena(container), 30f));
			Assert.Contains("[BackButton] \"Back\"", Game.Canvas("UI_Topbar"));
			// The back button is addressed by its path under UI_Topbar.
			Assert.True(Phone.Tap("UI_Topbar/BackButton"));
			Assert.True(Player.RunUntil(() => Game.At(container, ZonemapStateId.ZoneSelect) && Game.Interactable("UI_ZoneMap"), 30f));
			// Leaving must remove the arena canvas, not just cover it.
			Assert.Null(GameObject.Find("UI_Arena"));
		}

		[Fact]
		public void WithoutTheGoldForATicketTheServerRefusesItTheGameSaysSoAndItsShopButtonOpensTheShop()
		{
			// With 2 gold the game still sends the purchase. Only the scripted error refuses it,
			// so the account keeps its 2 tickets and 2 gold.
			DiContainer container = BootToArena(2);
			UserAccount account = container.Resolve<UserAccount>();
			Assert.True(Player.RunUntil(() => InArena(container), 30f));
			// This is set after the arena has loaded, so only BuyMPTicket gets the error. The game
			// shows INSUFFICIENT_FUNDS as a popup with a Shop button.
			Server.SetAnswer("BuyMPTicket", "{\"error\": {\"locaId\": \"INSUFFICIENT_FUNDS\"}}");

			Assert.True(Phone.Tap("TicketsButton"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("== UI_Popup_Arena_BuyTickets =="), 5f));
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("== UI_Popup_2ButtonText =="), 5f));
			Assert.Equal("== UI_Popup_2ButtonText ==\n  \"Not enough gold\"\n  \"You do not have enough gold for this.\"\n  [Button0] \"Shop\"\n  [Button1] \"Nah\"\n",
				Game.Canvas("UI_Popup_2ButtonText"));
			// The refusal popup replaces the ticket popup rather than stacking over it.
			Assert.DoesNotContain("UI_Popup_Arena_BuyTickets", Phone.Screen());
			Assert.Equal("HardCurrency", Server.Sent("BuyMPTicket").Single().GetString("CurrencyId"));
			Assert.Equal(2, account.MultiplayerTickets.Amount);
			Assert.Equal(2, account.Currency.HardCurrency);

			// Here Button0 is Shop, which must bring the menu to the Shop state.
			Assert.True(Phone.Tap("Button0"));
			IGameStateMachine<MenuStateId> menu = container.Resolve<IGameStateMachine<MenuStateId>>();
			Assert.True(Player.RunUntil(() => menu.CurrentStateId == MenuStateId.Shop && !menu.IsInTransition, 10f));
		}

		[Fact]
		public void WithoutTicketsTheCrashOpensTheTicketShopAndSelectsNoRace()
		{
			DiContainer container = BootToArena();
			// The ladder answer is set right after the location tap, before the arena is waited
			// for. Its "*" ticket entry goes from 2 to 0.
			Server.SetAnswer("GetMultiplayerLadderData", Game.Answer("Events", "GetMultiplayerLadderData")
				.Replace("\"*\": {\"Amount\": 2", "\"*\": {\"Amount\": 0"));
			Assert.True(Player.RunUntil(() => InArena(container), 30f));
			Assert.Contains("  \"Tickets\"\n  \"0\"\n", Game.Canvas("UI_Arena"));

			Assert.True(Phone.Tap("CrashButton"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("== UI_Popup_Arena_BuyTickets =="), 5f));
			// One more second is run so that a late SelectRace or versus screen would appear
			// before the asserts that there is none.
			Player.Run(1f);
			Assert.Empty(Server.Sent("SelectRace"));
			Assert.Null(GameObject.Find("UI_Versus"));
		}

		[Fact]
		public void ATicketPurchaseTheServerRefusesClosesTheTicketShopAndLeavesTheTickets()
		{
			DiContainer container = BootToArena();
			UserAccount account = container.Resolve<UserAccount>();
			Assert.True(Player.RunUntil(() => InArena(container), 30f));
			Server.SetAnswer("BuyMPTicket", "{\"error\": {\"locaId\": \"SERVER_ERROR_MESSAGE\"}}");

			Assert.True(Phone.Tap("TicketsButton"));
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("== UI_Popup_Arena_BuyTickets =="), 5f));
			Assert.True(Phone.Tap("Button0"));
			// This is checked straight after the tap, before any frame runs: the buy button is
			// already non-interactable while the request is pending.
			Assert.False(GameObject.Find("UI_Popup_Arena_BuyTickets/Button0").GetComponent<UnityEngine.UI.Button>().IsInteractable());
			// Exactly one request, and the arena back without a popup: the refused purchase closed
			// the ticket popup.
			Assert.True(Player.RunUntil(() => Server.Sent("BuyMPTicket").Count == 1 && InArena(container), 5f));
			Assert.Equal(2, account.MultiplayerTickets.Amount);
			// 20 is BootToArena's default gold, unchanged.
			Assert.Equal(20, account.Currency.HardCurrency);
			Assert.Contains("  \"Tickets\"\n  \"2\"\n", Game.Canvas("UI_Arena"));
		}

		[Fact]
		public void TheLadderWonFillsTheTrophyBarAndItsMysteryCrateIsCollected()
		{
			DiContainer container = BootToArena();
			UserAccount account = container.Resolve<UserAccount>();
			// Progress 15, place 1 and an available crate replace the default 6, 3 and false, so
			// the arena opens on a won ladder.
			Server.SetAnswer("GetMultiplayerLadderData", Game.Answer("Events", "GetMultiplayerLadderData")
				.Replace("\"LadderProgress\": 6, \"LadderPlace\": 3, \"MysteryCrateAvailable\": false", "\"LadderProgress\": 15, \"LadderPlace\": 1, \"MysteryCrateAvailable\": true"));

			// the three trophies, then the ladder's win to share
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("== UI_Popup_ShareMPLadderWin =="), 30f));
			// A won ladder fills all three trophies before the share popup appears.
			Assert.True(Trophy(1) && Trophy(2) && Trophy(3));
			Assert.Equal("== UI_Popup_ShareMPLadderWin ==\n  \"Arena ladder won!\"\n  [ShareButton] \"Share\"\n  [CloseButton] \"Close\"\n", Game.Canvas("UI_Popup_ShareMPLadderWin"));

			// then the crate: collected on the server, its rewards added
			Assert.True(Phone.Tap("CloseButton"));
			// Closing the share popup collects the crate on the server before its open button
			// shows.
			Assert.True(Player.RunUntil(() => Phone.Screen().Contains("[OpenCrateButton]"), 5f));
			Assert.Equal("Light", Server.Sent("CollectMPCrate").Single().GetString("LadderId"));
			// The collection answer sets 1000 cash and gold from 20 to 25, and it resets ladder
			// progress to 0.
			Assert.Equal(1000, account.Currency.SoftCurrency);
			Assert.Equal(25, account.Currency.HardCurrency);
			Assert.Equal(0, account.CurrentLadderProgress);
			Assert.True(Phone.Tap("OpenCrateButton"));
			// Three rewards are dismissed in turn, each with Button0 once it takes input. The ?.
			// lets the wait pass over frames where no Button0 exists.
			for (int reward = 0; reward < 3; reward++)
			{
				Assert.True(Player.RunUntil(() => GameObject.Find("Button0")?.GetComponent<UnityEngine.UI.Button>().IsInteractable() == true, 5f));
				Assert.True(Phone.Tap("Button0"));
			}
			Assert.True(Player.RunUntil(() => InArena(container), 5f));
			Assert.True(Player.RunUntil(() => Game.Canvas("UI_Topbar").Contains("[CurrencyButton] \"1000\""), 5f));
		}

		[Fact]
		public void LadderDataTheServerRefusesLeadsBackToTheZoneMap()
		{
			// This boot skips BootToArena because the error answer must be set before the zone map
			// tap sends the ladder request.
			DiContainer container = Game.BootToHideout(details => Game.PastTheTutorials(details, ", \"LightMultiplayerUnlocked\", \"ArenaIntroDone\""));
			Server.SetAnswer("GetMultiplayerLadderData", "{\"error\": {\"locaId\": \"SERVER_ERROR_MESSAGE\"}}");
			Game.OpenZoneMap(container);
			Assert.True(Phone.Tap("Light/MultiplayerLocation"));
			IGameStateMachine<ZonemapStateId> zoneMap = container.Resolve<IGameStateMachine<ZonemapStateId>>();

			// One wait covers the whole return over several frames: the single request, the zone
			// map back in ZoneSelect, the menu on ZoneMap and no transition running.
			Assert.True(Player.RunUntil(() => Server.Sent("GetMultiplayerLadderData").Count == 1 && zoneMap.CurrentStateId == ZonemapStateId.ZoneSelect
				&& container.Resolve<IGameStateMachine<MenuStateId>>().CurrentStateId == MenuStateId.ZoneMap && !zoneMap.IsInTransition, 30f));
			Assert.Null(GameObject.Find("UI_Arena"));
			Assert.Empty(Server.Sent("SelectRace"));
		}
	}
}
