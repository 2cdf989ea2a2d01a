/*
 * Drives the shop on the phone against the GameSparks test server: each test boots a returning
 * player to the hideout with a rewritten account answer, reaches the shop through the top bar's
 * gold, taps through purchases and reward popups, then checks the requests sent and the account's
 * currencies. BootToHideout rewrites the account details and the balance data; BootToShop builds
 * on it; Buy taps a pack and then the buy button of its popup. The mystery crate test skips the
 * shop and publishes the collect message on the game's hub.
 */
using System.Linq;
using Crashers.GameStates.Menu;
using GameSparks.StandIn;
using Happy.Messages;
using Newtonsoft.Json.Linq;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	// The shop, in-app purchases, crates and rewards: from the hideout the top bar's gold opens the shop; its packs are
	// the server's virtual goods, bought with gold (GameSparks) or real money (the store, then the server checks the receipt).
	public class ShopTests
	{
		// A returning player (named; no hideout tutorial due) with these unlocks and virtual goods (and what else the account
		// function changes in the account's answer) taps Tap to Start and is in the hideout.
		internal static DiContainer BootToHideout(string unlocks = "", string virtualGoods = "{}", System.Func<string, string> account = null)
		{
			// The first function rewrites the account details answer; the second replaces the
			// balance data answer on the server.
			return Game.BootToHideout(details =>
			{
				// unlocks is pasted into the array after PlayerNameSet, so it must begin with a
				// comma: , "ShopIntroDone" gives the array PlayerNameSet, ShopIntroDone. If the
				// answer's text does not match the pattern exactly, Replace leaves it unchanged.
				details = details.Replace("\"Unlocks\": [\"PlayerNameSet\"]", "\"Unlocks\": [\"PlayerNameSet\"" + unlocks + "]")
					.Replace("\"virtualGoods\": {}", "\"virtualGoods\": " + virtualGoods);
				// The caller's function sees the answer after both replacements.
				return account != null ? account(details) : details;
			}, () =>
			{
				// Removing the OnHideoutStateIsReady entry point keeps a hideout tutorial from
				// loading over the overview.
				JObject balance = JObject.Parse(Game.Answer("Events", "GetBalanceData"));
				((JObject)balance["scriptData"]["TutorialEntryPoint"]).Remove("OnHideoutStateIsReady");
				Server.SetAnswer("GetBalanceData", balance.ToString());
			});
		}

		internal static DiContainer BootToShop(string unlocks = "")
		{
			DiContainer container = BootToHideout(unlocks);
			Assert.True(Phone.Tap("GoldButton"));
			// The shop counts as reached only when it is the menu's root state, its transition has
			// ended and its canvas takes input, all within 10 s of play.
			Assert.True(Player.RunUntil(() => MenuStateId.Shop.Equals(Game.RootState(container)) && !Game.Menu(container).IsInTransition
				&& Game.Interactable("UI_Shop"), 10f));
			return container;
		}

		// Buys the pack of the element on the current page: its content popup's buy button.
		static void Buy(string element)
		{
			Assert.True(Phone.Tap(element));
			// The buy button is Button0 of the two-button image popup, which has to be on screen
			// before the tap.
			Assert.True(Player.RunUntil(() => Game.OnScreen("== UI_Popup_2ButtonImage =="), 5f));
			Assert.True(Phone.Tap("Button0"));
		}

		[Fact]
		public void ThePlayerOpensTheShopPagesThroughItsCategoriesAndBuysTheStarterCrateWithGoldAndOpensIt()
		{
			DiContainer container = BootToShop();
			UserAccount account = container.Resolve<UserAccount>();

			// the first visit: the shop's own tutorial mode opens the gold page, where packs are bought with gold
			Assert.Equal("== UI_Shop ==\n  \"Shop\"\n  [FeaturedTab] \"Featured\"\n  [PowerupsTab] \"Power-ups\"\n  [SponsorsTab] \"Sponsors\"\n"
				+ "  [GoldTab] \"Gold\"\n  \"Starter crate\"\n  \"A crate full of cash to get you going.\"\n  [BuyPack1] \"Gold 5\"\n"
				+ "  \"Stack of gold\"\n  \"100 gold.\"\n  [BuyPack2] \"$0.99\"\n  [LeftButton] \"<\"\n  [RightButton] \">\" (not interactable)\n", Game.Canvas("UI_Shop"));
			// Opening the shop without ShopIntroDone in the account starts its tutorial mode and
			// sets ShopIntroStarted.
			Assert.True(container.Resolve<IUnlockSystem<UnlockId>>().IsUnlocked(UnlockId.ShopIntroStarted));

			Assert.True(Phone.Tap("FeaturedTab"));
			Player.Frame();
			Assert.Contains("  \"Big crate\"\n", Game.Canvas("UI_Shop"));
			Assert.Contains("[BuySpecial] \"Buy\"", Game.Canvas("UI_Shop"));
			// Showing the Featured page's offer marks it seen on the server exactly once.
			Assert.Equal("CRATE_BIG", Server.Sent("MarkShopSpecialOfferSeen").Single().GetString("OfferId"));
			Assert.True(Phone.Tap("RightButton"));
			Assert.Contains("  \"Power-ups\"\n  \"Boosts for your next races.\"\n  \"Turbo\"\n  \"Hit harder for a moment.\"\n  [BuyPack1] \"Gold 2\"\n", Game.Canvas("UI_Shop"));
			Assert.True(Phone.Tap("SponsorsTab"));
			Assert.Contains("  \"The Disinterested Company\"\n", Game.Canvas("UI_Shop"));
			Assert.True(Phone.Tap("GoldTab"));

			Buy("BuyPack1");
			Assert.True(Player.RunUntil(() => Game.OnScreen("== UI_Popup_CrateRewards =="), 10f));
			GameSparks.Core.GSData request = Server.Sent("BuyVirtualGoodsRequest").Single();
			Assert.Equal("CRATE_TUT", request.GetString("shortCode"));
			// The crate is paid in gold: currency type 2 in the request.
			Assert.Equal(2, request.GetLong("currencyType"));
			// Already credited before the crate is opened: cash 500 + 300 = 800, gold 20 − 5 = 15.
			Assert.Equal(800, account.Currency.SoftCurrency);
			Assert.Equal(15, account.Currency.HardCurrency);
			Assert.Contains("== UI_Popup_CrateRewards ==\n  \"Your crate\"\n  [OpenCrateButton] \"Open\"\n", Phone.Screen());

			Assert.True(Phone.Tap("OpenCrateButton"));
			Assert.True(Player.RunUntil(() => Game.OnScreen("[Button0] \"Collect\""), 5f));
			Assert.Contains("== UI_Popup_CrateRewards ==\n  \"Your crate\"\n  \"Cash\"\n  \"300\"\n  [Button0] \"Collect\"\n", Phone.Screen());
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => !Game.OnScreen("UI_Popup_CrateRewards") && Game.Menu(container).CurrentStateId == MenuStateId.Shop
				&& Game.Interactable("UI_Shop"), 10f));

			// The top bar catches up with the account afterwards, showing 800 and 15.
			Assert.True(Player.RunUntil(() => Game.OnScreen("[CurrencyButton] \"800\"") && Game.OnScreen("[GoldButton] \"15\""), 5f));
			Assert.Contains("[BuyPack1] \"Gold 5\"\n", Game.Canvas("UI_Shop"));
		}

		[Fact]
		public void ARealMoneyPackIsAnsweredUnpaidByTheStoreAndTheShopSaysSoWithoutChangingTheAccount()
		{
			// With ShopIntroDone the shop is past its tutorial mode, and pack 2 is bought with
			// real money through the store.
			DiContainer container = BootToShop(", \"ShopIntroDone\"");

			Buy("BuyPack2");
			Assert.True(Player.RunUntil(() => Game.OnScreen("== UI_Popup_1ButtonText =="), 10f));

			Assert.Contains("== UI_Popup_1ButtonText ==\n  \"Error\"\n  \"User cancelled the purchase\"\n  [Button0] \"OK\"\n", Phone.Screen());
			// The store answers the purchase as cancelled by the user, so neither the receipt
			// check nor a gold purchase reaches the server, and the account keeps 500 cash and 20
			// gold.
			Assert.Empty(Server.Sent("GooglePlayBuyGoodsRequest"));
			Assert.Empty(Server.Sent("BuyVirtualGoodsRequest"));
			UserAccount account = container.Resolve<UserAccount>();
			Assert.Equal(500, account.Currency.SoftCurrency);
			Assert.Equal(20, account.Currency.HardCurrency);

			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => !Game.OnScreen("UI_Popup_1ButtonText") && Game.Interactable("UI_Shop"), 5f));
			Assert.Contains("[BuyPack2] \"$0.99\"\n", Game.Canvas("UI_Shop"));
			Assert.Contains("[GoldButton] \"20\"", Phone.Screen());
		}

		[Fact]
		public void APaidRealMoneyPackIsSentToTheServerWithTheStoresReceiptAndItsGoldIsCollected()
		{
			DiContainer container = BootToShop(", \"ShopIntroDone\"");
			// From here the store pays for this product id.
			Prime31.IAP.StandIn.PayFor("crashers.gold.stack");
			// the server validates the store's receipt: the stack of gold on the new player's account
			Server.SetAnswer("GooglePlayBuyGoodsRequest", "{\"boughtItems\": [{\"shortCode\": \"GOLD_STACK\", \"quantity\": 1}], "
				+ "\"scriptData\": {\"UpdatedPlayerCurrency\": {\"SoftCurrency\": 500, \"HardCurrency\": 120}, \"AddedCurrency\": {\"SoftCurrency\": 0, \"HardCurrency\": 100}}}");

			Buy("BuyPack2");
			Assert.True(Player.RunUntil(() => Game.OnScreen("== UI_Popup_Rewards =="), 10f));

			// The receipt goes to the server with the signature the store returned.
			Assert.Equal("STAND-IN-UNSIGNED", Server.Sent("GooglePlayBuyGoodsRequest").Single().GetString("signature"));
			// The gold is taken from the answer's UpdatedPlayerCurrency: 20 + 100 = 120.
			Assert.Equal(120, container.Resolve<UserAccount>().Currency.HardCurrency);
			// The purchase is also logged once as an IAP transaction of the bought item.
			GameSparks.Core.GSData transaction = Server.Sent("LogTransaction").Single();
			Assert.Equal("IAP", transaction.GetString("TransactionType"));
			Assert.Equal("GOLD_STACK", transaction.GetString("ItemId"));
			Assert.Contains("== UI_Popup_Rewards ==\n  \"Your reward\"\n  \"Gold\"\n  \"100\"\n  [Button0] \"Collect\"\n", Phone.Screen());

			Assert.True(Phone.Tap("Button0"));
			// Collecting closes the popup, and the top bar shows the new 120.
			Assert.True(Player.RunUntil(() => !Game.OnScreen("UI_Popup_Rewards") && Game.OnScreen("[GoldButton] \"120\""), 5f));
		}

		[Fact]
		public void AGoldPurchaseTheServerRefusesEndsWithTheShopsFailureMessage()
		{
			// Without ShopIntroDone the shop is in its tutorial mode, where pack 2 is bought with
			// gold as a virtual good rather than through the store, and the server's answer
			// refuses it.
			DiContainer container = BootToShop();

			Buy("BuyPack2");
			Assert.True(Player.RunUntil(() => Game.OnScreen("== UI_Popup_1ButtonText =="), 10f));

			Assert.Equal("GOLD_STACK", Server.Sent("BuyVirtualGoodsRequest").Single().GetString("shortCode"));
			Assert.Contains("== UI_Popup_1ButtonText ==\n  \"Error\"\n  \"The purchase could not be completed.\"\n  [Button0] \"OK\"\n", Phone.Screen());
			// The refused purchase leaves the 20 gold untouched.
			Assert.Equal(20, container.Resolve<UserAccount>().Currency.HardCurrency);
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => !Game.OnScreen("UI_Popup_1ButtonText") && Game.Interactable("UI_Shop"), 5f));
		}

		[Fact]
		public void ACrateInTheAccountIsOpenedInTheHideoutAndItsRewardsAreCollectedOneByOne()
		{
			// a new game has no daily bonus update due later (the hideout asks for it, then looks for crates to open)
			typeof(HideoutOverviewState).GetField("TimeOfNextDailyBonusUpdate", System.Reflection.BindingFlags.NonPublic
				| System.Reflection.BindingFlags.Static).SetValue(null, 0L);
			DiContainer container = BootToHideout(", \"UpgradeTutorialDone\"", "{\"CRATE_DAILY\": 1}");
			UserAccount account = container.Resolve<UserAccount>();

			Assert.True(Player.RunUntil(() => Game.OnScreen("[OpenCrateButton]"), 10f));
			// The account holds one CRATE_DAILY; the hideout uses it with a single UseVirtualGoods
			// request and clears VirtualGoodsToConsume before offering the crate.
			Assert.Single(Server.Sent("UseVirtualGoods"));
			Assert.False(account.VirtualGoodsToConsume);
			Assert.True(Phone.Tap("OpenCrateButton"));
			Assert.True(Player.RunUntil(() => Game.OnScreen("[Button0] \"Collect\""), 5f));
			// The crate's rewards come one at a time: 1000 cash first, then, after Collect, 10
			// gold.
			Assert.Contains("== UI_Popup_CrateRewards ==\n  \"Bonus gift\"\n  \"Cash\"\n  \"1000\"\n", Phone.Screen());

			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => Game.OnScreen("\"Gold\"\n  \"10\"\n  [Button0] \"Collect\""), 5f));
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => !Game.OnScreen("UI_Popup_CrateRewards"), 5f));

			// Both rewards are added to the start: 500 + 1000 = 1500 cash, 20 + 10 = 30 gold.
			Assert.Equal(1500, account.Currency.SoftCurrency);
			Assert.Equal(30, account.Currency.HardCurrency);
			Assert.True(Player.RunUntil(() => Game.OnScreen("[CurrencyButton] \"1500\"") && Game.OnScreen("[GoldButton] \"30\""), 5f));
		}

		[Fact]
		public void TheArenasMysteryCrateAddsItsRewardToTheAccount()
		{
			DiContainer container = BootToHideout();
			UserAccount account = container.Resolve<UserAccount>();

			// Publishing on the game's hub takes the place of the arena's collect, for ladder
			// Light.
			container.Resolve<IHappyMessengerHub>().Publish(new CollectMysteryCrateMsg(this, "Light"));
			// Waits for one CollectMPCrate request and for cash to move off the starting 500, so
			// the answer has been applied.
			Assert.True(Player.RunUntil(() => Server.Sent("CollectMPCrate").Count == 1 && account.Currency.SoftCurrency != 500, 5f));

			Assert.Equal("Light", Server.Sent("CollectMPCrate").Single().GetString("LadderId"));
			// After the answer: 1000 cash, 25 gold and one charge of Turbo.
			Assert.Equal(1000, account.Currency.SoftCurrency);
			Assert.Equal(25, account.Currency.HardCurrency);
			Assert.Equal(1, account.ActivePowerUps.Single(powerUp => powerUp.Id == "Turbo").Charges);
		}
	}
}
