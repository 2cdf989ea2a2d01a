#if FEEDBACK_LOG_ENABLED
#define FEEDBACK_LOG_ENABLED
#endif

#if FEEDBACK_WARNING_ENABLED
#define FEEDBACK_WARNING_ENABLED
#endif

using GameSparks.Api.Requests;
using Happy.Feedback_;
using Happy.Utils;
using UnityEngine.Events;
using Zenject;
using GameSparks.Api.Responses;
using Happy.Messages;
using Crashers.GameStates;

namespace Crashers.Commands
{
	/// <summary>
	/// Sends GameSparks request to received virtual good(s) from player inventory.
	/// </summary>
	public class UseVirtualGoodsCommand : GameSparksEventCommand<UseVirtualGoodsMsg>
	{
		private const string LOG_TAG = "UseVirtualGoodsCommand";
    	private const string EVENT_CODE = "UseVirtualGoods";
    	
		private IHappyMessengerHub MessengerHub;

		[Inject]
		private UserAccount UserAccount;
		
		private PopupSystemUtils ErrorHandling;

        [Inject]
        private IPopupSystem PopupSystem;
    	
		/// <summary>
		/// Initializes new instance of UseVirtualGoodsCommand class.
		/// </summary>
		/// <param name="messengerHub">A <see cref="HappyMessengerHub"/> instance for publishing messages.</param>
		/// <param name="errorHandling">A <see cref="PopupSystemUtils"/> to assist with the popups for errors.</param>
		public UseVirtualGoodsCommand(IHappyMessengerHub messengerHub, PopupSystemUtils errorHandling)
			: base(LOG_TAG, EVENT_CODE)
		{		
			MessengerHub = messengerHub;
			ErrorHandling = errorHandling;
		}
		
		/// <summary>
		/// Passes parameter values along to the GameSparks API via the request object.
		/// This command sends no custom parameters.
		/// </summary>
		/// <param name="request">A GameSparks request instance.</param>
		/// <param name="message">A message instance carrying the parameter data.</param>
		protected override void PrepareRequest(LogEventRequest request, UseVirtualGoodsMsg message)
		{
		}
	
		/// <summary>
		/// Handles the error response returned by the GameSparks API.
		/// </summary>
		/// <param name="response">The GameSparks error response instance.</param>
		protected override void HandleErrorResponse(LogEventResponse response)
		{
			MessengerHub.Publish(new UseVirtualGoodsMsg.Failure(this));
			
			if (response.Errors.GetString("locaId") == "SESSION EXPIRED")
			{
				SessionEnder.EndSession();
			}
		}

		private void SetupSimpleRewardPopup(UIPopupBase popup)
		{
		}
		
		private void CloseSimpleRewardPopup()
		{
		}
		
		/// <summary>
		/// Parses the success response and shows the received rewards.
		/// </summary>
		/// <param name="response">The GameSparks success response instance.</param>
		protected override void HandleSuccessResponse(LogEventResponse response)
		{
            RewardData reward = JsonUtils.ToObject<RewardData>(response.ScriptData.GetObject("Reward").JSON);

		    Currency currency = JsonUtils.ToObject<Currency>(response.ScriptData.GetObject("UpdatedPlayerCurrency").JSON);	

            PopupInfo popupInfo = PopupSystem.GetPredefinedPopupInfo("CrateRewardPopup");
            popupInfo.TitleId = "UI_Popup_Rewards_BonusGift";

            PopupSystem.ShowPopup<RootStateId>(popupInfo, RootStateId.Root, popup => SetupCrateRewardPopup(popup, reward, currency), null);

            UserAccount.VirtualGoodsToConsume = false;

			MessengerHub.Publish(new UseVirtualGoodsMsg.Success(this));
		}
		
		public static new void _ForceAoT()
		{
			CommandDispatcher dis = null;
			dis.RegisterCommand<UseVirtualGoodsMsg>();
            CommandFactory fac = null;
            fac.Create<UseVirtualGoodsMsg>();
		}

		public static new void RegisterWithDispatcher(ICommandDispatcher dispatcher)
		{
		    dispatcher.RegisterCommand<UseVirtualGoodsMsg>();
		}

        private void SetupCrateRewardPopup(UIPopupBase popup, RewardData crateRewards, Currency currency)
        {
            UIPopup_CrateRewards cratePopup = popup as UIPopup_CrateRewards;
            cratePopup.Setup(crateRewards, "Crate_1_ImgId", "Credits_1_ImgId");

            cratePopup.Buttons[0].onClick.AddListener(() =>
            { 
                cratePopup.Close();
            });

            cratePopup.OnClosePopup += () =>
            {
                ShowCurrencyChange(currency, true);
            };
        }

        private void ShowCurrencyChange(Currency currency, bool triggerChangeMsg)
        {
            if (currency == null)
            {
                return;
            }

            Currency oldCurrency = new Currency(UserAccount.Currency.SoftCurrency, UserAccount.Currency.HardCurrency);

            UserAccount.Currency = currency;

            Currency addedItems = new Currency(UserAccount.Currency.SoftCurrency - oldCurrency.SoftCurrency,
                UserAccount.Currency.HardCurrency - oldCurrency.HardCurrency);

            MessengerHub.Publish(new PlayerCurrencyChangedMsg(this, oldCurrency, addedItems, triggerChangeMsg));
        }
    }
}
