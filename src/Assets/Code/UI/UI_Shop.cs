/*
 * Runs the shop screen: it builds the list of packs that can be bought from balance data, picks
 * the category to open from tutorial unlock flags, and drives the purchase flow. A buy starts with
 * a content popup. Its buy button waits one second and then publishes either a gold virtual-good
 * purchase (in tutorial mode) or an in-app purchase through the messenger hub. Replies arrive
 * through subscriptions made in Awake and removed in OnDestroy. Rewards become popups, shown one
 * at a time through the WaitForPopupToClose flag, and currency changes are broadcast. While
 * WaitingForGS is set, LateUpdate locks input every frame, so the success, failure and cancel
 * paths each clear it.
 */
using System.Collections;
using System.Collections.Generic;
using Crashers.GameStates.Menu;
using Foundation;
using Happy.Localization;
using Happy.Messages;
using Happy.UI;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

using System.Linq;

namespace Crashers
{
public class UI_Shop : UIScreen
{
	/// <summary>
	/// Set when the content popup's buy button is pressed. It is cleared after the one-second delay
	/// before awarding, on either failure reply, on cancel, and when a reward popup closes.
	/// </summary>
	public bool WaitingForGS;

	/// <summary>
	/// Fetched in Awake from the same GameObject; its CurrentShopCategory decides the content
	/// popup's title.
	/// </summary>
	private UIShop_Fraction uiShopFraction;
	/// <summary>
	/// Short code of the purchase in flight, stored just before a buy message is published. Reward
	/// popups compare it with the boss offer id when they close, and the virtual-good replies reset
	/// it to null.
	/// </summary>
	private string waitingForShortCode;

	/// <summary>
	/// Tokens are kept so DisconnectEvents can remove exactly these handlers; each one pairs with
	/// one Subscribe call in ConnectEvents.
	/// </summary>
	private HappyMessageSubscriptionToken BuyVirtualGoodSuccessToken;
	private HappyMessageSubscriptionToken BuyVirtualGoodFailToken;
	private HappyMessageSubscriptionToken BuyIAPProductSuccessToken;
	private HappyMessageSubscriptionToken BuyIAPProductFailToken;

	public ShopPackDataProvider ShopData;

	[SerializeField]
	public HappyButton BackButton;

	[Inject]
	private IBalanceDataProvider BalanceDataProvider;

	[Inject]
	private UserAccount UserAccount;

	[Inject]
	private IPopupSystem PopupSystem;

	[Inject]
	private PopupSystemUtils PopupUtils;

	[Inject]
	private IHappyMessengerHub MessengerHub;

	[Inject]
	private ILocalizationService LocalizationService;

	[Inject]
	private IAudioController AudioController;

	[Inject]
	private IUnlockSystem<UnlockId> UnlockSystem;

	/// <summary>
	/// Handshake between Co_ShowRewards and AdvancePopupChain. The coroutine sets it after showing
	/// each reward and polls it until a popup's close event clears it.
	/// </summary>
	private bool WaitForPopupToClose;

	/// <summary>
	/// Both start as empty lambdas so they can be invoked without null checks. OnShow runs before
	/// base.Show, and RefreshSpecialOffer runs after a boss offer is used up.
	/// </summary>
	public System.Action OnShow = () => { };
	public System.Action RefreshSpecialOffer = () => { };

	/// <summary>
	/// Starts with an empty handler so raising it with no subscribers is harmless; it is raised
	/// only from the power-up confirmation popup in tutorial mode.
	/// </summary>
	[FractionEvent]
	public event System.Action OnPowerupPurchased = () => { };

	[FractionEvent]
	public event System.Action OnSponsorPurchased = () => { };

	[FractionFunction]
	public void BuyVirtualGood(string shortCode)
	{
		// Does not buy anything yet: it only opens the content popup, and the purchase message is
		// sent once that popup's buy button is pressed.
		BuyVirtualProduct(shortCode);
	}

	public List<ShopPackData> AvailablePacks
	{
		get
		{ 
			// Rebuilt on every read, one pack per balance-data virtual good, in balance-data
			// order. A weekend deal is kept only when a timed offer has the same id, and it is
			// added once per matching offer. Example: goods A (normal) and W (weekend deal) with
			// offers [W] give [A, W]; with no offers, [A].
			var packs = new List<ShopPackData>();

			for (int i = 0; i < ShopData.VirtualGoodsFromBalanceData.Count; i++)
			{
				var pack = ShopData.CreateShopPackDataFromVirtualGoodElement
					(ShopData.VirtualGoodsFromBalanceData[i]);
				
				//special treatment for weekend deals
				if (pack.ShopCategory == ShopCategories.WeekendDeal)
				{
					// AvailableTimedOffers must be assigned before this is read whenever a weekend
					// deal exists, because a foreach over a null list throws.
					foreach (var timedOffer in AvailableTimedOffers)
					{
						if (timedOffer.OfferId == pack.VirtualGoodShortCode)
						{
							packs.Add(pack);
						}
					}
				}
				else
				{
					packs.Add(pack);
				}
			}

			return packs;
		}
	}

	public List<IAPProduct> IAPBalanceData
	{
		get { return BalanceDataProvider.AvailableInAppPurchases; }
	}

	public List<TimedOfferData> AvailableTimedOffers { get; set; }

	private List<IAPProduct> GetDummyIAPData() //purely for testing purposes
	{
		var products = new List<IAPProduct>();
		foreach (var virtualGood in ShopData.VirtualGoodsFromBalanceData)
			products.Add(GetIAPProductFromVirtualGood(virtualGood));
		return products;
	}

	[FractionFunction]
	public bool CheckIfActiveSponsor()
	{
		// True for any non-empty sponsor id; both null and an empty string count as no sponsor.
		return !(UserAccount.ActiveSponsorId == string.Empty || UserAccount.ActiveSponsorId == null);
	}

	private IAPProduct GetIAPProductFromVirtualGood(GameSparks.Api.Responses.ListVirtualGoodsResponse._VirtualGood virtualGood)
	{
		var randomPrice = UnityEngine.Random.Range(0, 9999);

		var randomLocalisedPrice = CurrencyStripper.GetLocalisedPrice("MYR", randomPrice / 100f);//should be 100f for no leading zeros

		var skuInfo = new Dictionary<string, object>
			{
				{ "title", virtualGood.Name },
				{ "productId", virtualGood.ShortCode },
				{ "price",  randomLocalisedPrice }
			};
		return new IAPProduct(new GoogleSkuInfo(skuInfo));
	}

	public ShopCategories DefaultCategory
	{
		get 
		{
			//during any of the shop tutorials there is only one category to jump to - no need to check the usual user settings
			if (InShopTutorial)
			{
				return ShopCategories.Gold;
			}
			if (InSponsorTutorial)
			{
				return ShopCategories.Sponsors;
			}
			if (InPowerupTutorial)
			{
				return ShopCategories.Powerups;
			}
			
			return UserAccount.ShopCategoryToJumpTo; 
		} 
	}
	
	public bool InPowerupTutorial
	{
		get { 
			// Excluding the shop and sponsor tutorials makes the three tutorial flags mutually
			// exclusive. Example: with the sponsor intro started and not done, this is false even
			// if the power-up intro has also started.
			return !InShopTutorial 
				&& !InSponsorTutorial 
				&& ((UnlockSystem.IsUnlocked(UnlockId.PowerupShopIntroStarted) || UnlockSystem.IsUnlocked(UnlockId.ZonePowerUpsDone))
				&& !UnlockSystem.IsUnlocked(UnlockId.PowerupShopIntroDone)); 
		}
	}

	public bool InSponsorTutorial
	{
		get { 
			// Yields to the shop tutorial, so while the shop intro is running this stays false.
			return !InShopTutorial
				&& (UnlockSystem.IsUnlocked(UnlockId.SponsorShopIntroStarted)
				&& !UnlockSystem.IsUnlocked(UnlockId.SponsorShopIntroDone)); 
		}
	}

	
	public bool InShopTutorial
	{
		// Active from the moment the shop intro is started until it is marked done; Init sets the
		// started flag.
		get { return UnlockSystem.IsUnlocked(UnlockId.ShopIntroStarted)
			     && !UnlockSystem.IsUnlocked(UnlockId.ShopIntroDone); }
	}

	public bool InTutorialMode 
	{
		// Because the three flags exclude one another, at most one is true. This decides whether a
		// buy goes out as a gold virtual-good purchase or as an in-app purchase, and whether
		// tutorial highlights are registered.
		get { return InShopTutorial 
				  || InPowerupTutorial 
				  || InSponsorTutorial; }
	}

	void Awake()
	{
		// The subscriptions made here stay active until OnDestroy, even while the screen is
		// hidden.
		uiShopFraction = GetComponent<UIShop_Fraction>();

		ConnectEvents();
	}
	
	void ConnectEvents()
	{
		// Adding a subscription here also needs a matching Unsubscribe with the same token in
		// DisconnectEvents.
		BuyVirtualGoodSuccessToken = MessengerHub.Subscribe<BuyVirtualGoodMsg.Success>(HandleBuyVirtualGoodSuccess);
		BuyVirtualGoodFailToken = MessengerHub.Subscribe<BuyVirtualGoodMsg.Failure>(HandleBuyVirtualGoodFail);

		BuyIAPProductSuccessToken = MessengerHub.Subscribe<PurchaseIAPItemMessage.Success>(HandleBuyInAppProductSuccess);
		BuyIAPProductFailToken = MessengerHub.Subscribe<PurchaseIAPItemMessage.Failure>(HandleBuyInAppProductFail);

		popupOpenToken  = MessengerHub.Subscribe<PopupOpenMessage >(handlePopupOpen);
		popupCloseToken = MessengerHub.Subscribe<PopupClosedMessage>(handlePopupClose);
	}
	
	void OnDestroy()
	{
		DisconnectEvents();
	}
	
	void DisconnectEvents()
	{
		MessengerHub.Unsubscribe<BuyVirtualGoodMsg.Success>(BuyVirtualGoodSuccessToken);
		MessengerHub.Unsubscribe<BuyVirtualGoodMsg.Failure>(BuyVirtualGoodFailToken);
		MessengerHub.Unsubscribe<PurchaseIAPItemMessage.Success>(BuyIAPProductSuccessToken);
		MessengerHub.Unsubscribe<PurchaseIAPItemMessage.Failure>(BuyIAPProductFailToken);

		MessengerHub.Unsubscribe<PopupOpenMessage >(popupOpenToken);
		MessengerHub.Unsubscribe<PopupClosedMessage>(popupCloseToken);
	}

	[PostInject]
	void Init()
	{
		//set shop unlocked on first main menu entry - but not while it is being used as a tutorial screen
		if (!InPowerupTutorial
			&& !InSponsorTutorial
			&& !UnlockSystem.IsUnlocked(UnlockId.ShopIntroDone))
		{
			// Runs after injection because it needs UnlockSystem. Marking the shop intro as
			// started is what makes InShopTutorial true on the first entry, unless a sponsor or
			// power-up tutorial is already using this screen or the intro is done.
			UnlockSystem.SetUnlockState(UnlockId.ShopIntroStarted, UnlockState.UnlockedNew);
		}
	}

	public override void Show()
	{
		// Listeners run before the base screen is shown, so they can refresh content first.
		OnShow();

		base.Show();
	}
	
	public override void Unpause()
	{
		EnableUIButtons();
		AllowInput();
	}
	
	public void EnableUIButtons()
	{
		// The top bar is optional; when none is current, only the screen's own input changes.
		if (UI_Topbar.current != null)
			UI_Topbar.current.LockLockableButtons(true);

		AllowInput();
	}
	
	public void DisableUIButtons()
	{
		if (UI_Topbar.current != null)
			UI_Topbar.current.LockLockableButtons(false);

		LockInput();
	}

	IEnumerator Co_WaitBeforeSendingBuyMsg(string shortCode, ShopCategories category)
	{
		// The tutorial mode is checked after the delay, not at the click, and it decides which
		// kind of purchase message goes out.
		yield return new WaitForSeconds(1.0f);
		if (InTutorialMode)
		{
			SendBuyVirtualGoodMessage(shortCode);
		}
		else
		{
			SendBuyIAPProductMessage(shortCode);	
		}
	}

	void BuyVirtualProduct(string shortCode)
	{
		ShopPackData packData = ShopData.GetShopPackDataForShortCode(shortCode);

		// The content popup is the only step here; the funnel step for the tutorial crate is
		// logged when the popup opens, before any purchase completes.
		PrepareAndShowPurchaseContentPopup(shortCode);
			
		if (shortCode == "CRATE_TUT")
		{
			MessengerHub.Publish(new LogFunnelMsg(this, "nuf", LogFunnelMsg.Steps.FIRST_PUP_BOUGHT, "loot_modal.png"));
		}
	}

	void SendBuyIAPProductMessage(string shortCode)
	{
		// The short code is stored before publishing so that reward popups can match it against
		// the boss offer later.
		waitingForShortCode = shortCode;
		var IAPItemMsg = new PurchaseIAPItemMessage(this, shortCode, true);
		MessengerHub.Publish(IAPItemMsg);
	}

	void SendBuyVirtualGoodMessage(string shortCode)
	{
		waitingForShortCode = shortCode;
		// Requests one unit of the good, paid in gold.
		var msg = new BuyVirtualGoodMsg(this, shortCode, BuyVirtualGoodMsg.CurrencyType.Gold, 1);
		MessengerHub.Publish(msg);
	}

	void HandleBuyVirtualGoodSuccess(BuyVirtualGoodMsg.Success successMsg)
	{
		// get the shortCode from the response
		string shortCode = successMsg.Response.BoughtItems.First().ShortCode;
		// Only the first bought item's short code is used, and First throws on an empty list, so
		// the reply must name at least one item.
		ShopPackData packData = ShopData.GetShopPackDataForShortCode(shortCode);

		bool triggerChangeMsg = false;
		// GetResponseRewardContent turns the reply's currency, crate and package content into
		// reward entries and reports through the out flag whether a change message should follow.
		List<ShopRewardData> responseRewardDatas = ShopData.GetResponseRewardContent(successMsg.AddedCurrency, 
		                                                                             successMsg.CrateRewards, 
		                                                                             successMsg.PackageContent, packData, out triggerChangeMsg );

		//first remove the virtual currency used (that we are not notified about)
		ShowCurrencyChange(new Currency(0, -packData.GoldCost), false);

		//show rewards popup
		Task.StartCoroutineAsTask(Co_WaitBeforeAwardingPlayer(responseRewardDatas, triggerChangeMsg), string.Empty);

		waitingForShortCode = null;
	}
	
	IEnumerator Co_WaitBeforeAwardingPlayer(List<ShopRewardData> responseRewardDatas, bool triggerChangeMsg)
	{
		// The flag is cleared after the delay so LateUpdate stops relocking input; the reward
		// popups' close handlers then re-enable the buttons.
		yield return new WaitForSeconds(1.0f);
		WaitingForGS = false;
		AwardPlayer(responseRewardDatas, triggerChangeMsg);	
	}

	void HandleBuyVirtualGoodFail(BuyVirtualGoodMsg.Failure failMessage)
	{
		WaitingForGS = false;
		EnableUIButtons();
		
		// The unsuccessful popup is deferred until the loading popup closes, so the two do not
		// overlap.
		PopupUtils.SetLoadingPopupClosedAction(ShowUnsuccessfulPopup);
		
		waitingForShortCode = null;
	}

	void HandleBuyInAppProductSuccess(PurchaseIAPItemMessage.Success successMsg)
	{
		// get the shortCode from the response
		string shortCode = successMsg.Response.BoughtItems.First().ShortCode;
		ShopPackData packData = ShopData.GetShopPackDataForShortCode(shortCode);

		bool triggerChangeMsg = false;
		List<ShopRewardData> responseRewardDatas = ShopData.GetResponseRewardContent(successMsg.AddedCurrency, 
		                                                                             successMsg.CrateRewards, 
		                                                                             successMsg.PackageContent, packData, out triggerChangeMsg);
		                                                                             

		//grab the data for the record & ship it out
		string transactionType = "VC";	//default to virtual currency
		// Defaults describe a gold virtual-currency purchase and are replaced by "IAP" and the
		// pack's own currency code when the pack costs real money.
		string currencyType = "Gold";	//default to gold
	
		if (packData.BoughtWithRealMoney)
		{
			transactionType = "IAP";		//bought with in app purchase (real money)
			currencyType = packData.CurrencyCode;
		}
		
		// itemCategory & itemType
		string itemCategory = "Undefined";
		string itemType = "Undefined";
		// Only Gold and Featured packs are mapped; every other category is logged as "Undefined".
		switch (packData.ShopCategory)
		{
		case ShopCategories.Gold:
			itemCategory = "Currency";
			itemType = "Gold";
			break;

		case ShopCategories.Featured://String used for crate
			itemCategory = "Featured";
			itemType = "Featured";
			break;
		}
		
		// price
		string productPrice = packData.CurrencyCost;
		
		// Regex to remove everything but numbers and separators from the price
		System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex("[^,.0-9]+");
		// Strips everything except digits, commas and dots. Example: "12,-" becomes "12,", the
		// comma turns into a dot giving "12.", and the trim leaves "12"; "€4,99" ends as "4.99".
		productPrice = rgx.Replace(productPrice, string.Empty);
		
		// Replace any comma with a dot
		if( productPrice.Contains(",") )
		{
			productPrice = productPrice.Replace(',','.');
		}
		
		char[] trimSymbols = {',', '.', ' '};
		productPrice = productPrice.TrimEnd( trimSymbols );

		LogTransactionMsg logTransactionMsg = new LogTransactionMsg(this);
			logTransactionMsg.TransactionType = transactionType;
			logTransactionMsg.Price = productPrice;
			logTransactionMsg.CurrencyType = currencyType;
			logTransactionMsg.ItemId = shortCode;
			logTransactionMsg.ItemCategory = itemCategory;
			logTransactionMsg.ItemType = itemType;
			logTransactionMsg.TransactionLocation = "Shop";

		//publish it out when there are bundled items
		if (packData.IsBundle)
		{
			// Bundle contents come from the pack definition, not from the reply, and a currency is
			// listed only when its amount is above zero.
			if (packData.CurrencyReward.SoftCurrency > 0)
			{
				TransactionBundleItem creditsBundleItem = new TransactionBundleItem();
				creditsBundleItem.ItemId = "Credits";
				creditsBundleItem.ItemAmount = packData.CurrencyReward.SoftCurrency;
				logTransactionMsg.TransactionBundleItems.Add(creditsBundleItem);
			}
			
			if (packData.CurrencyReward.HardCurrency > 0)
			{
				TransactionBundleItem goldBundleItem = new TransactionBundleItem();
				goldBundleItem.ItemId = "Gold";
				goldBundleItem.ItemAmount = packData.CurrencyReward.HardCurrency;
				logTransactionMsg.TransactionBundleItems.Add(goldBundleItem);
			}
		}
		
		MessengerHub.Publish(logTransactionMsg);
		
		// Unlike the virtual-good path, no gold is deducted here; the rewards follow after the
		// same one-second delay.
		Task.StartCoroutineAsTask(Co_WaitBeforeAwardingPlayer(responseRewardDatas, triggerChangeMsg), string.Empty);
	}

	public void ShowPUPBankPopup()
	{
		int _buttonClicked = -1; // '-1 = Closed (AKA. Cancel clicked)', '0 = Buy Clicked', '1= OK/Open PuP Clicked'

		// _buttonClicked is shared by both lambdas: the setup lambda's button listeners write it,
		// and the close callback reads it. Closing without a button leaves -1, and only Buy (0)
		// acts, by asking the top bar to add power-ups.
		PopupSystem.ShowPopup("PUPBank", popup =>
		{
			var bankPopup = popup as UIPopupPUPBank;
			RaceData nextRaceData = UserAccount.GetNextCampaignEvent();
			OpponentData actualNextOpponent = new OpponentData(nextRaceData.Opponent);
			bankPopup.SetActualOpponent(actualNextOpponent);

			bankPopup.Buttons[0].onClick.AddListener(() => { _buttonClicked = 0; });	//buy
			bankPopup.Buttons[1].onClick.AddListener(() => { _buttonClicked = 1; });	//play
		},
		() =>
		{
			switch (_buttonClicked)
			{
			case 0: //Buy pressed
				if (UI_Topbar.current != null)
				{
					UI_Topbar.current.AddPups(0);
				}
				break;
			}
		}
		);
	}

	/// <summary>
	/// When a PUP has been purchased, show the confirmation popup
	/// </summary>
	internal void PowerupPurchased()
	{
		// The predefined template is fetched and then given new title, message and button texts.
		// Button 0 opens the power-up bank and button 1 continues, matching the listeners below.
		PopupInfo info = PopupSystem.GetPredefinedPopupInfo("ConfirmationPurchase");
		info.TitleId = "UI_PURCHASED";
		info.MessageId = "UI_PUP_CONFIRMED";
		info.PopupButtonTextIds =  new List<string>() {"UI_PUP_BANK", "UI_BTN_CONTINUE"};
		
		PopupSystem.ShowPopup(info, MenuStateId.Shop, popup => { 
			
			var myPopup = popup as UIPopupButtonText;
			if (InTutorialMode)
			{
				// The popup's elements are registered under tags before OnPowerupPurchased is
				// raised, so listeners can find them by id.
				AddGraphicToScreenElementsList(myPopup.GetScreenElementById("ArrowButton1"), "ARROW_PUPBANK");
				AddGraphicToScreenElementsList(myPopup.GetScreenElementById("First_BTN"), "PUPBANK_BUTTON");
				AddGraphicToScreenElementsList(myPopup.GetScreenElementById("Second_BTN"), "CONTINUE_BUTTON");

				OnPowerupPurchased();
			}

			myPopup.Buttons[1].onClick.AddListener(() => myPopup.Close());
			myPopup.Buttons[0].onClick.AddListener(() => {
				myPopup.Close(); 
				ShowPUPBankPopup(); 
			});

		},
		null);		
	}
	
	internal void SponsorPurchased()
	{
		// Same pattern as the power-up confirmation, but with a single continue button at index 0.
		PopupInfo info = PopupSystem.GetPredefinedPopupInfo("SponsorConfirmed");
		info.TitleId = "POPUP_SPONSORSHOP_TITLE";
		info.MessageId = "POPUP_SPONSORSHOP_TEXT";
		info.PopupButtonTextIds =  new List<string>() {"UI_BTN_CONTINUE"};
		
		PopupSystem.ShowPopup(info, MenuStateId.Shop, popup => { 
			
			var myPopup = popup as UIPopupButtonText;
			if (InTutorialMode)
			{
				AddGraphicToScreenElementsList(myPopup.GetScreenElementById("OK_BTN"), "CONTINUE_BUTTON");
				OnSponsorPurchased();
			}


			myPopup.Buttons[0].onClick.AddListener(() => myPopup.Close());

		},
		null);	
	}
	
	void HandleBuyInAppProductFail(PurchaseIAPItemMessage.Failure failMessage)
	{
		WaitingForGS = false;
		EnableUIButtons();

		// The store error is shown at once, unlike the virtual-good failure, which waits for the
		// loading popup to close.
		PopupUtils.ShowStoreError(failMessage.Error);
	}

	void AwardPlayer(ShopRewardData shopReward, bool triggerChangeMsg)
	{
		//create list with only one element
		var shopRewards = new List<ShopRewardData>();
		shopRewards.Add(shopReward);

		AwardPlayer(shopRewards, triggerChangeMsg);
	}

	void FakeInAppPurchaseMessage(string shortCode)
	{
		ShopPackData packData = ShopData.GetShopPackDataForShortCode(shortCode);

		var shopRewards = new List<ShopRewardData>();
		bool triggerChangeMsg = true;
		switch (packData.ShopCategory)
		{
		case ShopCategories.Gold:
			var shopRewardGold = new ShopRewardData(
				                     new Currency(0, packData.CurrencyReward.HardCurrency),
				                     ShopRewardData.ShopRewardType.Single,
				                     string.Empty );
			shopRewards.Add(shopRewardGold);
			break;

		case ShopCategories.Featured:
			var shopRewardCrate = new ShopRewardData(
				new Currency(60000, 0),
				ShopRewardData.ShopRewardType.Single,
				string.Empty);
			shopRewards.Add(shopRewardCrate);
			triggerChangeMsg = false;
			break;

		default:
			throw new System.Exception("Unhandled shop category: " + packData.ShopCategory);
		}

		AwardPlayer(shopRewards, triggerChangeMsg);
	}

	void AwardPlayer(List<ShopRewardData> shopRewards, bool triggerChangeMsg)
	{
		// Empty lists are rejected. One reward opens a Single or Crate popup directly, any other
		// type throws, and two or more rewards are shown in sequence by Co_ShowRewards.
		if(shopRewards.Count <= 0)
		{
			throw new System.Exception("UI_Shop->AwardPlayer: No defined rewards! Maybe s.o. tricked you? ;)");
		}
		
		if (shopRewards.Count == 1)
		{
			ShopRewardData shopReward = shopRewards[0];

			switch (shopReward.RewardType)
			{
			case ShopRewardData.ShopRewardType.Single:
				AwardSingleReward(shopReward, triggerChangeMsg);
				break;

			case ShopRewardData.ShopRewardType.Multi:
				throw new System.Exception("UI_Shop->AwardPlayer: Unallowed shop reward type: " + shopReward.RewardType);

			case ShopRewardData.ShopRewardType.Crate:
				AwardCrate(shopReward, triggerChangeMsg);
				break;

			default:
				throw new System.Exception("UI_Shop->AwardPlayer: Unhandled shop reward type: " + shopReward.RewardType);
			}
		}
		else
		{
			Task.StartCoroutineAsTask(Co_ShowRewards(shopRewards), string.Empty);
		}
	}

	void DropMultipleRewards(ShopRewardData shopReward)
	{
		List<ShopRewardData> shopRewards = shopReward.SplitRewards();

		Task.StartCoroutineAsTask(Co_ShowRewards(shopRewards), string.Empty);
	}

	IEnumerator Co_ShowRewards(List<ShopRewardData> shopRewards)
	{
		// Each reward is shown with the change message suppressed; a single TriggerChangeMessage
		// follows once all rewards are done. Because the flag is polled after a one-second yield
		// and a further second follows, each reward takes at least two seconds.
		int rewardCounter = 0;

		while (rewardCounter < shopRewards.Count)
		{
			AwardPlayer(shopRewards[rewardCounter], false);
			rewardCounter++;

			WaitForPopupToClose = true;

			while (WaitForPopupToClose)
			{
				//give some time for the possible next rewards to be shown per popup
				yield return new WaitForSeconds(1.0f);
			}

			//give some time for the possible next rewards to be shown per popup
			yield return new WaitForSeconds(1.0f);
		}

		UserAccount.TriggerChangeMessage();
	}

	void AdvancePopupChain()
	{
		// Attached to every reward popup's close event, so it also fires for a single reward shown
		// outside a chain, where clearing the flag has no effect.
		WaitForPopupToClose = false;
	}

	void AwardCrate(ShopRewardData shopReward, bool triggerChangeMsg)
	{
		PopupSystem.ShowPopup("CrateRewardPopup", MenuStateId.Shop, popup =>
		{
			SetupCrateRewardPopup(popup, shopReward,  triggerChangeMsg);
		},
		() =>
		{
			// If the purchase just rewarded is the current boss offer, the offer is used up: it is
			// set to null and RefreshSpecialOffer lets listeners update.
			if (UserAccount.HasValidBossOffer()
			    && UserAccount.BossOffer.OfferId == waitingForShortCode)
			{
				UserAccount.BossOffer = null;
				RefreshSpecialOffer();
			}
		}
	);
	}
	
	void SetupCrateRewardPopup(UIPopupBase popup, ShopRewardData shopReward, bool triggerChangeMsg)
	{
		var cratePopup = popup as UIPopup_CrateRewards;
		
		// The first highlight arrow is registered and made visible only in tutorial mode and only
		// when the popup has arrows.
		if (InTutorialMode && cratePopup.HighlightArrows != null && cratePopup.HighlightArrows.Length > 0)
		{
			//add the first highlight arrow over the crate opener
			AddButtonToScreenElementsList(cratePopup.HighlightArrows[0], "HighlightArrow_OPENCRATE");
			cratePopup.HighlightArrows[0].GetComponent<CanvasGroup>().alpha = 1f;
		}
		
		cratePopup.Setup(shopReward);
		cratePopup.Buttons[0].onClick.AddListener(() => cratePopup.Close());
		
		if(cratePopup.Buttons.Count > 1)
		{
			cratePopup.Buttons[1].onClick.AddListener(() => cratePopup.Close());
		}

		// Two close handlers are attached in order: AdvancePopupChain first, then the currency
		// display. Buttons come back only when RewardFinished is set, so they stay locked while
		// more popups follow.
		cratePopup.OnClosePopup += AdvancePopupChain;

		cratePopup.OnClosePopup += () =>
		{
			ShowCurrencyChange(shopReward.Currency, triggerChangeMsg);
			
			WaitingForGS = false;
			
			//re-enable buttons when popup is closed (if no popups follow)
			if (cratePopup.RewardFinished)
			{
				EnableUIButtons();	
			}	
		};
	}

	void AwardSingleReward(ShopRewardData shopReward, bool triggerChangeMsg)
	{
		PopupInfo info = PopupSystem.GetPredefinedPopupInfo("SimpleRewardPopup");
		
		// The close callback clears the boss offer the same way as AwardCrate.
		PopupSystem.ShowPopup(info, MenuStateId.Shop, popup => 
	    {
			SetupSimpleRewardPopup(popup, shopReward, triggerChangeMsg);
	    },
	    () =>
		{
			if (UserAccount.HasValidBossOffer()
			    && UserAccount.BossOffer.OfferId == waitingForShortCode)
			{
				UserAccount.BossOffer = null;
				RefreshSpecialOffer();
			}
		}
		);
	}

	void SetupSimpleRewardPopup(UIPopupBase popup, ShopRewardData shopReward, bool triggerChangeMsg)
	{
		var rewardPopup = popup as UI_Popup_Rewards;

		//show different reward based on shopReward type
		if (shopReward.Cars != null && shopReward.Cars.Count > 0)
		{
			rewardPopup.SetupForCarReward(shopReward.Cars[0]);
		}
		else if (shopReward.PUps != null && shopReward.PUps.Keys.ToList().Count > 0)
		{
			var pupIds = shopReward.PUps.Keys.ToList();
			rewardPopup.SetupForPUpsReward(pupIds[0], shopReward.PUps[pupIds[0]]);
		}
		else
		{
			rewardPopup.SetupForCurrencyReward(shopReward.Currency, shopReward.RewardImgId);
		}

		rewardPopup.Buttons[0].onClick.AddListener(() => rewardPopup.Close());

		if(rewardPopup.Buttons.Count > 1)
		{
			rewardPopup.Buttons[1].onClick.AddListener(() => rewardPopup.Close());
		}

		rewardPopup.OnClosePopup += AdvancePopupChain;

		// Unlike the crate popup, this one always re-enables the buttons when it closes.
		rewardPopup.OnClosePopup += () =>
		{
			WaitingForGS = false;
			EnableUIButtons();
			ShowCurrencyChange(shopReward.Currency, triggerChangeMsg);
		};
	}

	void ShowCurrencyChange(Currency currencyChange, bool triggerChangeMsg)
	{
		// A null change means there is nothing to display, and no message is published.
		if (currencyChange == null)
		{
			return;	//no change.... no change!
		}
		
		//HACK: use Currency constructor to copy instead of reference (only way Currency currently copies is if being passed to a constructor)!
		//get the current player currency
		var currentCurrency = new Currency(UserAccount.Currency.SoftCurrency, 
		                                   UserAccount.Currency.HardCurrency);

		//post change currency msg to show on topbar and anywhere else using this data before topbar goes off screen
		MessengerHub.Publish(new PlayerCurrencyChangedMsg(this, currentCurrency, currencyChange, triggerChangeMsg));
	}

	void PrepareAndShowPurchaseContentPopup(string shortCode)
	{
		PopupInfo info = PopupSystem.GetPredefinedPopupInfo("ShowPurchaseContentPopup");

		// The pack is looked up once here and captured by the setup lambda.
		ShopPackData packData = ShopData.GetShopPackDataForShortCode(shortCode);
		
		PopupSystem.ShowPopup (info, MenuStateId.Shop, popup => 
		                       {
			SetupPurchaseContentPopup(popup, packData);
		}, null);
		
	}
	
	void SetupPurchaseContentPopup(UIPopupBase popup, ShopPackData packData)
	{
		var contentPopup = popup as UIPopupButtonImage;
		
		// The title follows the category currently open in the fraction, not the pack's own
		// category; any category not listed keeps the template title.
		switch (uiShopFraction.CurrentShopCategory)
		{
		case ShopCategories.Sponsors:
			contentPopup.Title.SetTextId("UI_SPONSORS");
			break;
			
		case ShopCategories.Featured:
			contentPopup.Title.SetTextId("UI_POPUP_REWARDS_CRATECONTENTTITLE");
			break;
			
		case ShopCategories.Powerups:
			contentPopup.Title.SetTextId("UI_POWERUPS");
			break;
			
		case ShopCategories.Gold:
			contentPopup.Title.SetTextId("UI_GOLD");
			break;
		}

		// Packs whose image id the selector does not know fall back to the "missing" sprite.
		if (contentPopup.SpriteSelector.IconAvailable(packData.PackImgId))
		{
			contentPopup.SetSprite(packData.PackImgId);	
		}
		else
		{
			contentPopup.SetSprite("missing");
		}
		
		string packInfo = packData.getPossibleRewardsAsText(LocalizationService);
		contentPopup.SetTextContent(packInfo);
		
		
		contentPopup.SetButtonText(0, packData.CurrencyCostsWithSymbol);
		// Sets WaitingForGS before closing, so input stays locked during the one-second wait
		// before the buy message is sent.
		contentPopup.Buttons[0].onClick.AddListener(() => 
		                                        {
			AudioController.Play(AudioItems.UI_Spend_Cash);
			
			Task.StartCoroutineAsTask(Co_WaitBeforeSendingBuyMsg(packData.VirtualGoodShortCode, packData.ShopCategory), string.Empty);
			
			WaitingForGS = true;
			contentPopup.Close();
		});
		
		if(contentPopup.Buttons.Count > 1)
		{
			// The optional second button cancels the purchase: it clears the wait flag before
			// re-enabling the buttons, otherwise LateUpdate would lock them again on the next
			// frame.
			contentPopup.Buttons[1].onClick.AddListener(() =>
	   	                                        	{
				WaitingForGS = false;
				contentPopup.Close();
				EnableUIButtons();
			});
		}
	}

	void LateUpdate()
	{
		// Locking is reapplied every frame while waiting, which overrides any EnableUIButtons call
		// made while the flag is still set; this is why the handlers clear the flag first.
		if (WaitingForGS)
		{
			DisableUIButtons();	
		}
	}

	private void ShowUnsuccessfulPopup()
	{
		// Started through TaskManager with an empty tag, like the other coroutines here that run
		// through the task helper.
		TaskManager.StartRoutine(Co_ShowUnsucessfullPopup(), string.Empty);
	}

	private IEnumerator Co_ShowUnsucessfullPopup()
	{
		//To make sure the correct popup is opened when rewarded video does not trigger successfully.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		PopupInfo info = PopupSystem.GetPredefinedPopupInfo("BuyShopItemUnsuccessful");
		
		PopupSystem.ShowPopup(info, MenuStateId.Shop, popup => {
		                      	var unsuccessfulPopup = popup as UIPopupButtonText;
			
			// The only button clears the wait flag, closes the popup and restores input.
			unsuccessfulPopup.Buttons[0].onClick.AddListener(() => 
			                                                 {
				WaitingForGS = false;
				unsuccessfulPopup.Close();
				EnableUIButtons();
			});
		}, null);
	}

	public void AddButtonToScreenElementsList(HappyButton btn, string tag)
	{
		// Registers the button's Graphic under the tag in ScreenElements so tutorial steps can
		// find it by id; each call appends, so the same tag added twice gives two entries.
		UIScreenBase.UIElementObject element = new UIScreenBase.UIElementObject();
		
		element.Id = tag;
		element.Element = btn.GetComponent<Graphic>();
		ScreenElements.Add(element);
	}

	public void AddCanvasGroupToScreenElementsList(CanvasGroup grp, string tag)
	{
	  // Uses the Graphic on the canvas group's GameObject; Unity's GetComponent returns null when
	  // there is none, and that null is stored as is.
	  UIScreenBase.UIElementObject element = new UIScreenBase.UIElementObject();
	  
	  element.Id = tag;
	  element.Element = grp.GetComponent<Graphic>();
	  ScreenElements.Add(element);
	}
	
	/// <summary>
	/// To Add Graphic item for element and save the tag too
	/// </summary>
	/// <param name="grp">Grp.</param>
	/// <param name="tag">Tag.</param>
	public void AddGraphicToScreenElementsList(Graphic grp, string tag)
	{
		// Stores the given Graphic directly; the confirmation popups use this for their tutorial
		// button tags.
		UIScreenBase.UIElementObject element = new UIScreenBase.UIElementObject();
		
		element.Id = tag;
		element.Element = grp;
		ScreenElements.Add(element);
	}
}
}
