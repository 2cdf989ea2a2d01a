using System.Linq;
using Crashers.GameStates.Menu;
using GameSparks.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace Crashers.Tests
{
	// The dark web: from the hideout, its special offers (timed offers, counting down on the simulated clock and fetched
	// again when they run out), power-ups, sponsors and the material trade, each bought or traded through its GameSparks event.
	public class DarkWebTests
	{
		/// <summary>
		/// Materials are given by int id: 1 and 2 show as 3 Rusty and 2 Good scrap, and an id left
		/// out counts as none.
		/// </summary>
		const string OwnedMaterials = "{\"1\": 3, \"2\": 2, \"4\": 3, \"5\": 2}";

		// A returning player past the dark web's tutorial, who has won the first Light race and owns these materials (by
		// int id), in the hideout; the server answers GetTimedOffers with timedOffers if given.
		static DiContainer BootToHideout(string materials = OwnedMaterials, string timedOffers = null)
		{
			// The Replace needs the default account's text exactly. A progress of 1 marks the
			// first Light race as won.
			return ShopTests.BootToHideout(", \"UpgradeTutorialDone\", \"DarkwebUnlocked\", \"DarkwebIntroDone\"", "{}", account =>
			{
				// The answer is set before the boot, since the hideout asks for the timed offers
				// on entering.
				if (timedOffers != null) Server.SetAnswer("GetTimedOffers", timedOffers);
				return account
					.Replace("\"RawMaterialsData\": {}", "\"RawMaterialsData\": " + materials)
					.Replace("\"ZoneId\": \"Light\", \"WeightClass\": \"Light\", \"MainLocationProgress\": 0", "\"ZoneId\": \"Light\", \"WeightClass\": \"Light\", \"MainLocationProgress\": 1");
			});
		}

		static DiContainer BootToDarkWeb(string materials = OwnedMaterials)
		{
			DiContainer container = BootToHideout(materials);
			OpenDarkWeb(container);
			return container;
		}

		// The hideout's dark web button opens the dark web, which takes the touches.
		internal static void OpenDarkWeb(DiContainer container)
		{
			Assert.True(Phone.Tap("DarkwebButton"));
			// This waits for the state, the end of the menu transition and the dark web taking
			// touches, for up to 10 seconds.
			Assert.True(Player.RunUntil(() => MenuStateId.DarkWeb.Equals(Game.RootState(container)) && !Game.Menu(container).IsInTransition
				&& Game.Interactable("UI_DarkWeb"), 10f));
		}

		static void Tab(string tab)
		{
			Assert.True(Phone.Tap(tab));
			// One frame lets the tab's content be drawn.
			Player.Frame();
		}

		static void OpenTrade(string material)
		{
			Assert.True(Phone.Tap(material));
			Assert.True(Player.RunUntil(() => Game.OnScreen("== UI_Popup_TradeMaterial =="), 5f));
		}

		static int Owned(UserAccount account, string materialId)
		{
			// A material never owned counts as 0.
			return account.Materials.TryGetValue(materialId, out MaterialData material) ? material.Amount : 0;
		}

		[Fact]
		public void ThePlayerOpensTheDarkWebSeesTheOfferCountDownBuysASponsorAndTradesMaterials()
		{
			DiContainer container = BootToDarkWeb();
			UserAccount account = container.Resolve<UserAccount>();

			// the specials: the running offer with the time it has left, counting down
			Assert.Equal("== UI_DarkWeb ==\n  \"Dark web\"\n  [OverviewTab] \"Specials\" \"Offer!\"\n  [PowerupsTab] \"PowerUps.bro\" \"Offer!\"\n"
				+ "  [SponsorsTab] \"Sellout.biz\"\n  [ShadyBayTab] \"ShadyBay.com\"\n  \"Turbo pack\"\n  \"3 Turbos\"\n"
				+ "  \"Three Turbos for your next races, cheap.\"\n  \"00:59:58\"\n  [BuyOffer1] \"5\"\n  [CloseButton] \"Close\"\n", Game.Canvas("UI_DarkWeb"));
			// On the simulated clock, 10 seconds take exactly 10 off the countdown.
			Player.Run(10f);
			Assert.Contains("  \"00:59:48\"\n", Game.Canvas("UI_DarkWeb"));

			// the power-ups: Turbo at the offer's half price
			Tab("PowerupsTab");
			Assert.Contains("  \"Turbo\"\n  \"Hit harder for a moment.\"\n  \"Impact force\"\n  \"-50%\"\n  [BuyWithCash] \"Cash\" \"75\"\n  [BuyWithGold] \"Gold\" \"1\"\n", Game.Canvas("UI_DarkWeb"));

			// the sponsors: the first one bought with gold, after the confirmation
			Tab("SponsorsTab");
			Assert.Contains("  \"The Disinterested Company\"\n  \"10% more cash from every race.\"\n  \"3h 0m 0s\"\n  [BuyWithGold] \"Gold\" \"5\"\n"
				+ "  \"Pipsqueak Investments Inc.\"\n  \"25% more cash from every race.\"\n  \"3h 0m 0s\"\n  [NotPurchasable] \"Locked\"\n", Game.Canvas("UI_DarkWeb"));
			// "#1" is the first button of that name on screen.
			Assert.True(Phone.Tap("BuyWithGold#1"));
			Assert.True(Player.RunUntil(() => Game.OnScreen("== UI_Popup_2ButtonText =="), 5f));
			Assert.Contains("\"Buy The Disinterested Company for 5 Gold?\"\n  [Button0] \"Buy\"\n  [Button1] \"Nah\"\n", Game.Popup("UI_Popup_2ButtonText"));
			Assert.True(Phone.Tap("Button0"));
			// This waits for both the account and the button's "Active". The 5 gold comes off the
			// 20.
			Assert.True(Player.RunUntil(() => account.ActiveSponsor != null && Game.OnScreen("[NotPurchasable] \"Active\""), 5f));
			Assert.Equal("TheDisiniterestedCompany", Server.Sent("BuySponsor").Single().GetString("SponsorId"));
			Assert.Equal("TheDisiniterestedCompany", account.ActiveSponsor.Id);
			Assert.Equal(15, account.Currency.HardCurrency);
			Assert.True(Player.RunUntil(() => Game.OnScreen("[GoldButton] \"15\""), 5f));

			// the material trade: one common scrap for one good scrap
			Tab("ShadyBayTab");
			// Common scrap is the lowest tier, so nothing trades into it.
			Assert.Contains("  \"Scrap metal\"\n  [Common] \"Rusty scrap\" \"3\" (not interactable)\n  [Uncommon] \"Good scrap\" \"2\"\n  [Rare] \"Fine scrap\" \"0\"\n", Game.Canvas("UI_DarkWeb"));
			OpenTrade("Material1/Uncommon");
			Assert.Equal("== UI_Popup_TradeMaterial ==\n  \"Trade materials\"\n  \"Trade 1 for 1:\"\n  \"Rusty scrap\"\n  \"3\"\n  \"Good scrap\"\n  \"2\"\n"
				+ "  \"You have 3.\"\n  [Button0] \"Trade\"\n  [Button1] \"Close\"\n", Game.Popup("UI_Popup_TradeMaterial"));
			Assert.True(Phone.Tap("Button0"));
			// One Rusty goes for one Good: 3 becomes 2, and 2 becomes 3.
			Assert.True(Player.RunUntil(() => Owned(account, "Material1Uncommon") == 3, 5f));
			Assert.Equal("1", Server.Sent("ExchangeMaterials").Single().GetString("ExchangedMaterialId"));
			Assert.Equal(2, Owned(account, "Material1Common"));
			// One frame lets the open popup redraw.
			Player.Frame();
			Assert.Contains("  \"Rusty scrap\"\n  \"2\"\n  \"Good scrap\"\n  \"3\"\n", Game.Popup("UI_Popup_TradeMaterial"));
			Assert.True(Phone.Tap("Button1"));
			Assert.True(Player.RunUntil(() => !Game.OnScreen("UI_Popup_TradeMaterial") && Game.Interactable("UI_DarkWeb"), 5f));
			Assert.Contains("  [Common] \"Rusty scrap\" \"2\" (not interactable)\n  [Uncommon] \"Good scrap\" \"3\"\n", Game.Canvas("UI_DarkWeb"));

			// closed: back in the hideout
			Assert.True(Phone.Tap("CloseButton"));
			Assert.True(Player.RunUntil(() => HideoutStateId.Overview.Equals(Game.RootState(container)) && !Game.Menu(container).IsInTransition, 10f));
		}

		[Fact]
		public void ATradeThePlayerCannotAffordIsNotSentAndOneTheServerRefusesLeavesTheMaterialsAsTheyWere()
		{
			DiContainer container = BootToDarkWeb("{\"1\": 3}");
			UserAccount account = container.Resolve<UserAccount>();
			Tab("ShadyBayTab");

			// two good scrap for a fine one, with none: the dialog says what is missing and offers no trade
			OpenTrade("Material1/Rare");
			// The count still missing, 2 - 0, takes the Trade button's place; only OK is offered.
			Assert.Contains("  \"You need 2 more.\"\n  [Button1] \"OK\"\n", Game.Popup("UI_Popup_TradeMaterial"));
			Assert.True(Phone.Tap("Button1"));
			Assert.True(Player.RunUntil(() => !Game.OnScreen("UI_Popup_TradeMaterial") && Game.Interactable("UI_DarkWeb"), 5f));
			Assert.Empty(Server.Sent("ExchangeMaterials"));

			// the server refuses the trade: the materials stay
			Server.SetAnswer("ExchangeMaterials", "{\"error\": {\"locaId\": \"NOT_ENOUGH_MATERIALS\"}}");
			OpenTrade("Material1/Uncommon");
			Assert.True(Phone.Tap("Button0"));
			// This waits until the request is sent and its processing is over.
			Assert.True(Player.RunUntil(() => Server.Sent("ExchangeMaterials").Count == 1 && !Game.OnScreen("Processing"), 5f));
			Assert.Equal(3, Owned(account, "Material1Common"));
			Assert.Equal(0, Owned(account, "Material1Uncommon"));
			Assert.Contains("  \"Rusty scrap\"\n  \"3\"\n  \"Good scrap\"\n  \"0\"\n", Game.Popup("UI_Popup_TradeMaterial"));
		}

		[Fact]
		public void TheTimedOffersAreFetchedAgainWhenTheShortestRunsOutAndWhileARotationIsMissingFromTheAnswer()
		{
			// There is only one power-up offer, and it runs out in 30 seconds.
			DiContainer container = BootToHideout(OwnedMaterials, "{\"scriptData\": {\"AvailableOffers\": [{\"OfferId\": \"DW_TURBO\", \"RotationId\": \"R1\","
				+ " \"Category\": \"DarkwebPowerUps\", \"RemainingDurationSeconds\": 30, \"PowerItemId\": \"Turbo\", \"DiscountPercentage\": 0.5}]}}");
			Assert.Single(Server.Sent("GetTimedOffers"));
			TimedOfferDataContainer offers = container.Resolve<TimedOfferDataContainer>();
			// The answer is applied asynchronously.
			Assert.True(Player.RunUntil(() => offers.UpdatedTimedOffers != null, 5f));
			Assert.Equal("DW_TURBO", offers.UpdatedTimedOffers.GetOffersInCategory<DarkwebPowerItemOfferData>("DarkwebPowerUps").Single().OfferId);

			// the offer's 30 seconds run out on the simulated clock: the offers are fetched again
			float fetched = Time.unscaledTime;
			Assert.True(Player.RunUntil(() => Server.Sent("GetTimedOffers").Count == 2, 40f));
			// The next fetch comes 29 to 31 seconds later, at the offer's end, with room for frame
			// steps.
			Assert.InRange(Time.unscaledTime - fetched, 29f, 31f);

			// the rotation R1 is missing from the new answers: fetched again every 2 seconds, five times at most
			Server.SetAnswer("GetTimedOffers", "{\"scriptData\": {\"AvailableOffers\": []}}");
			Assert.True(Player.RunUntil(() => Server.Sent("GetTimedOffers").Count == 3, 3f));
			Player.Run(30f);
			// The count ends at 6 and does not rise over 30 more seconds, so the retries stop. The
			// empty answer leaves no power-up offers.
			Assert.Equal(6, Server.Sent("GetTimedOffers").Count);
			Assert.Empty(offers.UpdatedTimedOffers.GetOffersInCategory<DarkwebPowerItemOfferData>("DarkwebPowerUps"));
		}

		[Fact]
		public void ALockedSponsorIsRefusedByTheServerAndTheSpecialOfferIsBoughtForTheAccount()
		{
			DiContainer container = BootToDarkWeb();
			UserAccount account = container.Resolve<UserAccount>();

			// a locked sponsor's button asks the server, which names the race that unlocks it
			Server.SetAnswer("BuySponsor", "{\"error\": {\"locaId\": \"SPONSOR_LOCKED\", \"driverId\": \"Eagle_Driver\", \"weightId\": \"Light\", \"sponsorId\": \"PipsqueakInvestmentsInc\"}}");
			Tab("SponsorsTab");
			Assert.True(Phone.Tap("NotPurchasable#1"));
			Assert.True(Player.RunUntil(() => Game.OnScreen("== UI_Popup_1ButtonText =="), 5f));
			Assert.Equal("PipsqueakInvestmentsInc", Server.Sent("BuySponsor").Single().GetString("SponsorId"));
			Assert.Contains("  \"Sponsor locked\"\n  \"Beat Eagle in the Lightweight zone to unlock this sponsor.\"\n  [Button0] \"OK\"\n", Game.Popup("UI_Popup_1ButtonText"));
			Assert.Null(account.ActiveSponsor);
			Assert.Equal(20, account.Currency.HardCurrency);
			Assert.True(Phone.Tap("Button0"));
			Assert.True(Player.RunUntil(() => Game.Interactable("UI_DarkWeb"), 5f));

			// the special offer: bought for the current car, the account as answered, the offers fetched again
			Tab("OverviewTab");
			Assert.True(Phone.Tap("BuyOffer1"));
			// There are two fetches in all: the boot's and the one after the purchase.
			Assert.True(Player.RunUntil(() => Server.Sent("GetTimedOffers").Count == 2, 5f));
			GameSparks.Core.GSData request = Server.Sent("BuyDarkwebOffer").Single();
			Assert.Equal("DW_SPECIAL_TURBO_PACK", request.GetString("OfferId"));
			// The car sent is the current one, the Hawk.
			Assert.Equal("Hawk", request.GetString("CarId"));
			// The offer gives 3 Turbo charges, and 20 gold less its 5 leaves 15.
			Assert.Equal(3f, account.GetPowerupInfoById("Turbo").Charges);
			Assert.Equal(15, account.Currency.HardCurrency);
		}
	}
}
