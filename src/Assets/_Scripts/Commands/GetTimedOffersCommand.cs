/*
 * Requests the timed offers for a car from the GameSparks GetTimedOffers event, sending the car's
 * id. Each AvailableOffers entry becomes a plain TimedOfferData or one of the Darkweb subclasses,
 * chosen by the entry's Category, with missing numeric fields replaced by defaults. The resulting
 * list, in server order, is published in GetTimedOffersMsg.Success. Errors publish Failure with
 * the error's locaId, and a SESSION EXPIRED id also ends the session.
 */
#pragma warning disable 468

using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Happy.Messages;
using UnityEngine;
using Zenject;
using Happy.Analytics;
using Crashers.Messages;
using GameSparks.Core;
using Crashers.Popups;

namespace Crashers.Commands
{
    /// <summary>
    /// This command retrieves all eligable TimedOffers for a user. The list contains
    /// each TimedOfferId as well as its duration on screen and a severe lack of information
    /// about the details of the offer.
    /// 
    /// This data can be used to determine what should be shown to the user but must be supplemented with AssetBundle
    /// information about what the actual offer is.
    /// </summary>
    public class GetTimedOffersCommand : GameSparksEventCommand<GetTimedOffersMsg>
    {
        private const string LOG_TAG = "GetTimedOffersCommand";
        private const string EVENT_CODE = "GetTimedOffers";
        private const string LOCA_ID = "Loading_Purchase_Car";

        IHappyMessengerHub MessengerHub;

        public GetTimedOffersCommand(IHappyMessengerHub messengerHub, PopupSystemUtils popupUtils) : base(LOG_TAG, EVENT_CODE) {
            MessengerHub = messengerHub;
        }

        protected override void PrepareRequest(LogEventRequest request, GetTimedOffersMsg message) 
        {
            // The server picks offers for one car, identified by the CarId of the message's car
            // config.
            request.SetEventAttribute("CarId", message.CarConfig.CarId);
        }
        
        protected override void HandleErrorResponse(LogEventResponse response) 
        {
            // Failure is published before the session check, so listeners receive it even when the
            // session is ended right after.
            this.MessengerHub.Publish(new GetTimedOffersMsg.Failure(this, response.Errors.GetString("locaId")));
            
            // Only this exact locaId string ends the session; any other error just reports
            // Failure.
            if (response.Errors.GetString("locaId") == "SESSION EXPIRED")
            {
                SessionEnder.EndSession();
            }
        }

        protected override void HandleSuccessResponse(LogEventResponse response) 
        {
            List<GSData> featuredOffers = response.ScriptData.GetGSDataList("AvailableOffers");
            List<TimedOfferData> allFeaturedOffers = new List<TimedOfferData>();

            // Declared outside the loop but assigned by every branch below, so each iteration adds
            // its own freshly built offer.
            TimedOfferData timedOfferData = null;
            foreach (GSData currentOffer in featuredOffers)
            {
                string offerId = currentOffer.GetString("OfferId");
                string rotationId = currentOffer.GetString("RotationId");
                // A missing RemainingDurationSeconds leaves the duration at 0 seconds instead of
                // throwing.
                int duration = 0;

                if (currentOffer.GetInt("RemainingDurationSeconds") != null) 
                {
                    duration = currentOffer.GetInt("RemainingDurationSeconds").Value;
                }

                // An OfferId of EMPTY becomes a plain TimedOfferData with an empty category, and
                // its Category field is never read.
                if (offerId == "EMPTY") 
                {
                    timedOfferData = new TimedOfferData(offerId, rotationId,string.Empty, duration);
                } 
                else 
                {
                    var category = currentOffer.GetString("Category");
                    // Category decides the concrete type; unknown or missing categories fall to
                    // default and become a plain TimedOfferData that still carries the category
                    // text.
                    switch (category) 
                    {
                        // PowerUps and Sponsors share one shape: a PowerItemId plus a
                        // DiscountPercentage that stays 0 when absent.
                        case "DarkwebPowerUps":
                        case "DarkwebSponsors":
                            string powerItemId = currentOffer.GetString("PowerItemId");
                            float discountPercentage = 0;

                            if (currentOffer.GetFloat("DiscountPercentage") != null) 
                            {
                                discountPercentage = (float) currentOffer.GetFloat("DiscountPercentage").Value;
                            }

                            timedOfferData = new DarkwebPowerItemOfferData(offerId, rotationId, category, duration, powerItemId, discountPercentage);
                            break;
                        case "DarkwebMaterials":
                            string offerMaterialId = currentOffer.GetString("OfferMaterialId");
                            // OfferCost defaults to 1, not 0, when the key is missing; a sent
                            // value such as 3 replaces it.
                            int offerCost = 1;

                            if (currentOffer.GetInt("OfferCost") != null)
                            {
                               offerCost = currentOffer.GetInt("OfferCost").Value;
                            }

                            timedOfferData = new DarkwebMaterialOfferData(offerId, rotationId, category, duration, offerMaterialId, offerCost);
                            break;
                        // Specials carry three localisation ids, a soft and hard currency price, a
                        // purchasable flag and a list of nested item entries.
                        case "DarkwebSpecials":
                            string offerHeaderLocaId = currentOffer.GetString("OfferHeaderLocalizationId");
                            string offerSubheaderLocaId = currentOffer.GetString("OfferSubheaderLocalizationId");
                            string offerDescriptionLocaId = currentOffer.GetString("OfferDescriptionLocalizationId");

                            int price_SC = 0;
                            int price_HC = 0;
                            // Price has to be present, since the GetInt calls below are made on
                            // it; each currency defaults to 0, so Price {SoftCurrency: 500} gives
                            // Currency(500, 0).
                            GSData priceObject = currentOffer.GetGSData("Price");

                            if (priceObject.GetInt("SoftCurrency") != null) 
                            {
                                price_SC = priceObject.GetInt("SoftCurrency").Value;
                            }

                            if (priceObject.GetInt("HardCurrency") != null) 
                            {
                                price_HC = priceObject.GetInt("HardCurrency").Value;
                            }

                            Currency price = new Currency(price_SC, price_HC);
                            
                            // An offer counts as purchasable unless the server explicitly sends
                            // CanBePurchased false.
                            bool canBePurchased = true;
                            if (currentOffer.GetBoolean("CanBePurchased") != null)
                            {
                                canBePurchased = currentOffer.GetBoolean("CanBePurchased").Value;
                            }

                            //DARKWEB PREMIUM OFFERS
                            List<GSData> offerItems = currentOffer.GetGSDataList("OfferItems");
                            List<DarkwebOfferItemEntryData> offerItemEntryDatas = new List<DarkwebOfferItemEntryData>();
                            // A missing OfferItems list is logged and leaves the entry list empty,
                            // so the special offer is still built and published.
                            if (offerItems == null)
                            {
                                Debug.LogError("Offer item data is null! Weird!");
                            }
                            else {
                                // Every item entry becomes one DarkwebOfferItemEntryData made of
                                // its header items, subheader items and description id, kept in
                                // server order.
                                foreach (GSData currentOfferEntryItem in offerItems)
                                {
                                    //HEADERS
                                    List<DarkwebOfferItemData> headerItems = new List<DarkwebOfferItemData>();
                                    List<GSData> offerHeaders = currentOfferEntryItem.GetGSDataList("OfferHeaderItems");
                                    // OfferHeaderItems must exist in every entry because it is
                                    // iterated without a null check; an empty list gives no header
                                    // items.
                                    foreach (GSData offerHeader in offerHeaders)
                                    {
                                        string itemNameLocaId = offerHeader.GetString("ItemNameLocalizationId");
                                        int itemAmount = 0;
                                        // ItemAmount stays 0 when the server omits it for a header
                                        // item.
                                        if (offerHeader.GetInt("ItemAmount") != null)
                                        {
                                            itemAmount = offerHeader.GetInt("ItemAmount").Value;
                                        }

                                        DarkwebOfferItemData darkwebOfferItemData = new DarkwebOfferItemData(itemNameLocaId, itemAmount);

                                        headerItems.Add(darkwebOfferItemData);
                                    }
                                    
                                    //SUBHEADERS
                                    List<DarkwebOfferItemData> offerSubheaderItems = new List<DarkwebOfferItemData>();
                                    // Subheaders are read exactly like headers, with ItemAmount
                                    // defaulting to 0 and OfferSubheaderItems required in every
                                    // entry.
                                    List<GSData> offerSubheaders = currentOfferEntryItem.GetGSDataList("OfferSubheaderItems");
                                    foreach (GSData offerSubheader in offerSubheaders)
                                    {
                                        string itemNameLocaId = offerSubheader.GetString("ItemNameLocalizationId");
                                        int itemAmount = 0;
                                        if (offerSubheader.GetInt("ItemAmount") != null)
                                        {
                                            itemAmount = offerSubheader.GetInt("ItemAmount").Value;
                                        }

                                        DarkwebOfferItemData darkwebOfferItemData = new DarkwebOfferItemData(itemNameLocaId, itemAmount);

                                        offerSubheaderItems.Add(darkwebOfferItemData);
                                    }

                                    string itemDescriptionLocaId = currentOfferEntryItem.GetString("ItemDescriptionLocalizationId");

                                    DarkwebOfferItemEntryData offerItemEntryData = new DarkwebOfferItemEntryData(headerItems, offerSubheaderItems, itemDescriptionLocaId);

                                    offerItemEntryDatas.Add(offerItemEntryData);
                                }
                            }

                            timedOfferData = new DarkwebSpecialOfferData(offerId, rotationId, category, duration, price, canBePurchased, offerHeaderLocaId, offerSubheaderLocaId, offerDescriptionLocaId, offerItemEntryDatas);
                            break;
                        default:
                            timedOfferData = new TimedOfferData(offerId, rotationId, category, duration);
                            break;
                    }
                }
                // Each AvailableOffers entry adds exactly one element, so the published list
                // matches the server list in length and order.
                allFeaturedOffers.Add(timedOfferData);
            }

            this.MessengerHub.Publish(new GetTimedOffersMsg.Success(this, allFeaturedOffers));
        }

        public static void _ForceAoT()
        {
            // Commands
            CommandDispatcher dispatcher = null;
            dispatcher.RegisterCommand<GetTimedOffersMsg>();

            // Signals
            CommandFactory commandFactory = null;
            commandFactory.Create<GetTimedOffersMsg>();
        }

        public static void RegisterWithDispatcher(ICommandDispatcher dispatcher)
        {
            dispatcher.RegisterCommand<GetTimedOffersMsg>();
        }
    }
}
