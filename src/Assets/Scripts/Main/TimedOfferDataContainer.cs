/*
 * Creates a TimedOfferRefresher in Init and keeps the last result it reports. Init must run before
 * any results can arrive. Until the first reply, UpdatedTimedOffers returns null. After that, each
 * read overwrites the two shortest-duration fields with the timer handler's remaining seconds for
 * "ShopSpecials" and "DarkwebOffers".
 */
using Happy.Messages;
using GameSparks.Core;

namespace Crashers
{
    public class TimedOfferDataContainer
    {
        public TimedOfferRefresher TimedOfferRefresher;
        private TimedOfferRefreshResults TimedOffers;

        public void Init(IHappyMessengerHub messageHub, IUnlockSystem<UnlockId> unlocksystem, UserAccount userAccount, UI_TimerHandler timerHandler)
        {
            TimedOfferRefresher = new TimedOfferRefresher(messageHub, unlocksystem, userAccount, timerHandler);
            TimedOfferRefresher.OnTimedOffersReceived += GetTimedOffersResults;
        }

        public TimedOfferRefreshResults UpdatedTimedOffers
        {
            get
            {
                if (TimedOffers == null)
                    return null;
                // Mutates the stored object, so references handed out earlier see the new values
                // too; the cast drops fractional seconds.
                TimedOffers.ShortestShopOfferDurationSeconds = (int)TimedOfferRefresher.TimerHandler.GetRemainingSeconds("ShopSpecials");
                TimedOffers.ShortestDarkwebOfferDurationSeconds = (int)TimedOfferRefresher.TimerHandler.GetRemainingSeconds("DarkwebOffers");
                return TimedOffers;
            }
        }

        private void GetTimedOffersResults(TimedOfferRefreshResults result)
        {
            TimedOffers = result;
        }
    }
}
