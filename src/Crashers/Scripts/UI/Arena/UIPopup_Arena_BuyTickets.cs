using System;
using Foundation;
using Zenject;
using Feedback = Happy.Feedback_.Feedback;

namespace Crashers {
    /// <summary>
    /// The arena's popup to buy tickets with gold (popup id BuyArenaTicketPopup): the first button buys, the second
    /// closes. A ticket bought, it asks the ladder's data again, which the arena shows (its tickets). When the player
    /// lacks the gold it tells the arena (OnNotEnoughMoneyError), which offers the shop.
    /// </summary>
    public class UIPopup_Arena_BuyTickets : UIPopupButtonText {
        private const string LOG_TAG = "UIPopup_Arena_BuyTickets";
        private const string INSUFFICIENT_FUNDS = "INSUFFICIENT_FUNDS";

        [Inject] GameSparksUtil GameSparksUtil;
        [Inject] UserAccount UserAccount;

        public event Action OnNotEnoughMoneyError = () => { };

        public override void Init(PopupInfo popupInfo) {
            base.Init(popupInfo);
            Buttons[0].onClick.AddListener(BuyTicket);
            Buttons[1].onClick.AddListener(Close);
        }

        private void BuyTicket() {
            Buttons[0].interactable = false;
            TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse<BuyMultiplayerTicketMsg, BuyMultiplayerTicketMsg.Success, BuyMultiplayerTicketMsg.Failure>(
                new BuyMultiplayerTicketMsg(this, CurrencyId.HardCurrency),
                success => {
                    MessengerHub.Publish(new GetMultiplayerLadderDataMsg(this, UserAccount.CurrentZoneId));
                    Close();
                },
                failure => {
                    Feedback.Log(LOG_TAG, "Buying a ticket failed: {0}", failure.error);
                    if(failure.error == INSUFFICIENT_FUNDS) {
                        OnNotEnoughMoneyError();
                    }
                    Close();
                }));
        }
    }
}
