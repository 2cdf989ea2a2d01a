using Prime31;
using Happy.Messages;
using Happy.Feedback_;

namespace Crashers
{
    public partial class IAPHelper
    {
        // Answer of the store to IAP.purchaseConsumableProduct / purchaseNonconsumableProduct.
        // A paid purchase is not granted here: the store's receipt is fetched with the inventory and
        // QueryInventorySucceeded sends it to GameSparks, which checks it and grants the goods.
        void PurchaseCompleteHandler(bool didSucceed, string error)
        {
            if (PopupUtils.CloseLoadingPopup != null)
            {
                PopupUtils.CloseLoadingPopup();
            }

            if (didSucceed)
            {
                Feedback.Log(LOG_TAG, "Purchase paid - fetching the receipt from the store");
                GoogleIAB.queryInventory(AndroidSkus);
            }
            else
            {
                Feedback.Warning(LOG_TAG, "Purchase not completed: " + error);
                MessageHub.Publish(new PurchaseIAPItemMessage.Failure(this, error));
            }
        }
    }
}
