/*
 * Buys a virtual good with GameSparks' built-in BuyVirtualGoodsRequest instead of a custom event,
 * implementing the command interface directly. Execute shows a loading popup and sends the item
 * short code, quantity and currency type. The response callback decides what happens next. On
 * success the account is updated through IAPHelper, and the Success message is held back until the
 * loading popup has closed. On failure the popup is closed and Failure is published straight away.
 */
using System;
using Happy.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace Crashers
{
    public class BuyVirtualGoodCommand : ICommandFinder, ICommand<BuyVirtualGoodMsg>
    {
        private const string LOG_TAG = "BuyVirtualGoodCommand";
        private const string LOCA_ID = "UI_Shop_GetPurchase";

        private IHappyMessengerHub MessageHub;
        private PopupSystemUtils PopupUtils;
        private UserAccount UserAccount;

        public BuyVirtualGoodCommand(IHappyMessengerHub messageHub, PopupSystemUtils popupUtils, UserAccount userAccount)
        {
            MessageHub = messageHub;
            PopupUtils = popupUtils;
            this.UserAccount = userAccount;
        }

        public void Execute(BuyVirtualGoodMsg message)
        {
            PopupUtils.ShowLoadingPopup(LOCA_ID);

            BuyVirtualGoodsRequest request = new BuyVirtualGoodsRequest();
            // The currency value is cast to long, the type the request's currency setter takes.
            request.SetCurrencyType((long)message.Currency);
            request.SetQuantity(message.Quantity);
            request.SetShortCode(message.ItemShortCode);
            GSRequestData requestData = new GSRequestData();
            requestData.AddString("Price", message.Currency.ToString());
            request.Send(HandleSuccessResponse, HandleErrorResponse);
        }
            
        private void HandleSuccessResponse(BuyVirtualGoodResponse response)
        {
            // The account is updated right away, before the popup closes, so it is current when
            // Success is later published.
            IAPHelper.UpdateUserAccount(response, UserAccount);

            Action onLoadingPopupClosed = () =>
            {
                MessageHub.Publish(new BuyVirtualGoodMsg.Success(this, response));
            };

            // The closed action is registered before the popup is closed, so Success, carrying the
            // raw response, is published only after the popup is gone.
            PopupUtils.SetLoadingPopupClosedAction(onLoadingPopupClosed);
            PopupUtils.CloseLoadingPopup();
        }

        private void HandleErrorResponse(BuyVirtualGoodResponse response)
        {
            // On failure no deferred action is set: the popup is closed and Failure is published
            // right away.
            PopupUtils.CloseLoadingPopup();
            MessageHub.Publish(new BuyVirtualGoodMsg.Failure(this));
        }

        public static void _ForceAoT()
        {
            CommandDispatcher dispatcher = null;
            dispatcher.RegisterCommand<BuyVirtualGoodMsg>();
            CommandFactory factory = null;
            factory.Create<BuyVirtualGoodMsg>();
        }

        /// <summary>
        /// Registers this command's message type with the dispatcher it is given.
        /// </summary>
        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<BuyVirtualGoodMsg>();
        }
    }
}
