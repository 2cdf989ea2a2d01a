/*
 * Requests timed offers through a message hub and handles each success reply. From the reply it
 * builds a TimedOfferRefreshResults, resets the UI timers for the shop, the darkweb and each
 * darkweb offer, and schedules the next request on a "TIMEOFFER_Refresh" timer. Init runs from the
 * constructor. It subscribes unless the account disables timed offers, and sends the first request
 * only if DarkwebIntroDone is unlocked; later requests come from the timer. Rotation ids are
 * carried between replies, and missing ones force quick retries. Destroy unsubscribes.
 */
using System;
using System.Collections.Generic;
using Happy.Messages;
using UnityEngine;

namespace Crashers
{
    /// <summary>
    /// Pairs a rotation id with the number of consecutive replies that lacked it.
    /// </summary>
    public class TimedOfferRefresherRotation
    {
	    public TimedOfferRefresherRotation(string rotationId)
	    {
		    RotationId = rotationId;
		    MissingTimeOutCounter = 0;
	    }

	    public string RotationId { get; private set; }
	    public int MissingTimeOutCounter { get; set; }
    }

    public class TimedOfferRefresher
    {
	    /// <summary>
	    /// The no-op default handler means the event can be raised without a null check when nobody
	    /// has subscribed.
	    /// </summary>
	    public event Action<TimedOfferRefreshResults> OnTimedOffersReceived = (TimedOfferRefreshResults results) => { };

	    private HappyMessageSubscriptionToken m_timedOffersReceivedToken;
	    private List<TimedOfferRefresherRotation> m_previousOfferRotations = new List<TimedOfferRefresherRotation>();
	    /// <summary>
	    /// A missing rotation is kept while its counter stays below 5, so it survives four
	    /// consecutive replies without it and is dropped on the fifth.
	    /// </summary>
	    private const int ROTATION_REFRESH_TIMEOUT = 5;

	    private IHappyMessengerHub MessageHub;
	    private IUnlockSystem<UnlockId> UnlockSystem;
	    private UserAccount UserAccount;
	    public UI_TimerHandler TimerHandler;
	
	    public TimedOfferRefresher(IHappyMessengerHub messageHub, IUnlockSystem<UnlockId> unlocksystem, UserAccount userAccount, UI_TimerHandler timerHandler)
	    {
		    MessageHub = messageHub;
		    UnlockSystem = unlocksystem;
		    UserAccount = userAccount;
		    TimerHandler = timerHandler;
		    Init();
	    }

	    private void Init()
	    {
		    if (UserAccount.DisableTimedOffers) {
			    return;
		    }

		    m_timedOffersReceivedToken = MessageHub.Subscribe<GetTimedOffersMsg.Success>(HandleReceivedTimedOffers);

		    if (UnlockSystem.IsUnlocked(UnlockId.DarkwebIntroDone))
		    {
			    // Only this first request is gated on the intro; every later one comes from the
			    // refresh timer's callback.
			    MessageHub.Publish(new GetTimedOffersMsg(this, UserAccount.CurrentCar));
		    }
	    }

	    public void Destroy()
	    {
		    MessageHub.Unsubscribe<GetTimedOffersMsg.Success>(m_timedOffersReceivedToken);
	    }

	    private void HandleReceivedTimedOffers(GetTimedOffersMsg.Success msg)
	    {
		    // -1 stands for "none seen yet"; each comparison below tests for -1 so the first offer
		    // always sets the value.
		    int shortestSpecialOfferDuration = -1;
		    bool isShopOffersAvailable = false;
		    string shortestShopOfferId = string.Empty;
		    int shortestShopOfferDuration = -1;

		    bool isDarkwebOffersAvailable = false;
		    string shortestDarkwebOfferId = string.Empty;
		    int shortestDarkwebOfferDuration = -1;

		    TimedOfferRefreshResults timedOfferRefreshResults = new TimedOfferRefreshResults();
		    List<TimedOfferRefresherRotation> timedOfferRotations = new List<TimedOfferRefresherRotation>();
		    foreach (var timedOffer in msg.TimedOffers)
		    {
			    timedOfferRotations.Add(new TimedOfferRefresherRotation(timedOffer.RotationId));

			    // The shortest remaining time across all categories decides when the next request
			    // is sent.
			    if (shortestSpecialOfferDuration > timedOffer.RemainingDurationInSeconds || shortestSpecialOfferDuration == -1) {
				    shortestSpecialOfferDuration = timedOffer.RemainingDurationInSeconds;
			    }

			    timedOfferRefreshResults.AddTimedOffer(timedOffer);

			    if (timedOffer.Category == "ShopSpecials")
			    {
				    isShopOffersAvailable = true;
				    if(shortestShopOfferDuration > timedOffer.RemainingDurationInSeconds || shortestShopOfferDuration == -1) { 
					    shortestShopOfferId = timedOffer.OfferId;
					    shortestShopOfferDuration = timedOffer.RemainingDurationInSeconds;
				    }
			    }
			    else if (timedOffer.Category == "DarkwebSpecials" || timedOffer.Category == "DarkwebPowerUps" || timedOffer.Category == "DarkwebSponsors")
			    {
				    // Availability needs DarkwebUnlocked, but the shortest id, the duration and
				    // the per-offer timers are still tracked when it is locked.
				    if (UnlockSystem.IsUnlocked(UnlockId.DarkwebUnlocked))
				    {
					    isDarkwebOffersAvailable = true;
				    }
				
				    if(shortestDarkwebOfferDuration > timedOffer.RemainingDurationInSeconds || shortestDarkwebOfferDuration == -1)
				    {
					    shortestDarkwebOfferId = timedOffer.OfferId;
					    shortestDarkwebOfferDuration = timedOffer.RemainingDurationInSeconds;
				    }

                    // Removing first resets any existing timer for this offer to the new remaining
                    // seconds.
                    TimerHandler.RemoveTimer(timedOffer.OfferId);

                    TimerHandler.AddTimer(timedOffer.OfferId, timedOffer.RemainingDurationInSeconds);
                }
		    }

		    timedOfferRefreshResults.IsShopOfferAvailable = isShopOffersAvailable;
		    timedOfferRefreshResults.IsDarkwebOfferAvailable = isDarkwebOffersAvailable;
		    timedOfferRefreshResults.ShortestShopOfferId = shortestShopOfferId;
		    timedOfferRefreshResults.ShortestShopOfferDurationSeconds = shortestShopOfferDuration;
		    timedOfferRefreshResults.ShortestDarkwebOfferDurationSeconds = shortestDarkwebOfferDuration;

		    TimerHandler.RemoveTimer("ShopSpecials");
		    TimerHandler.RemoveTimer("DarkwebOffers");

		    // A group with no offers in this reply gets a timer of -1.
		    TimerHandler.AddTimer("ShopSpecials", shortestShopOfferDuration);
		    TimerHandler.AddTimer("DarkwebOffers", shortestDarkwebOfferDuration);
		
		    List<TimedOfferRefresherRotation> leftOversFromPreviousRefresh = new List<TimedOfferRefresherRotation>();
		    // Example: the previous rotations are A and B and this reply has only A; B's counter
		    // goes to 1, B is kept, and the refresh is forced to 2 seconds.
		    foreach(var previousTimedOfferRotation in m_previousOfferRotations)
		    {
			    bool isMissingInNewRotations = true;
			    foreach(var newTimedOfferRotation in timedOfferRotations)
			    {
				    if(newTimedOfferRotation.RotationId == previousTimedOfferRotation.RotationId)
				    {
					    isMissingInNewRotations = false;
					    break;
				    }
			    }

			    if(isMissingInNewRotations)
			    {
				    previousTimedOfferRotation.MissingTimeOutCounter++;
				    if(previousTimedOfferRotation.MissingTimeOutCounter < ROTATION_REFRESH_TIMEOUT)
				    {
					    leftOversFromPreviousRefresh.Add(previousTimedOfferRotation);
					    // A missing rotation forces a re-request in 2 seconds, whatever the real
					    // shortest offer time is.
					    shortestSpecialOfferDuration = 2;
				    }
			    }
		    }

		    // A shortest time of 0 or 1 is raised to 2 so the refresh timer never fires almost at
		    // once; -1 is left alone.
		    if(shortestSpecialOfferDuration >= 0 && shortestSpecialOfferDuration < 2)
			    shortestSpecialOfferDuration = 2;

		    // The rotations from this reply start with counter 0; leftovers are appended with
		    // their counts, so a rotation that reappears starts over from 0.
		    m_previousOfferRotations = timedOfferRotations;
		    foreach(var leftOver in leftOversFromPreviousRefresh)
		    {
			    m_previousOfferRotations.Add(leftOver);
		    }

		    // With no offers and no missing rotations the value stays -1, and no further request
		    // is scheduled.
		    if(shortestSpecialOfferDuration > 0)
		    {
                TimerHandler.RemoveTimer("TIMEOFFER_Refresh");

                // The callback's request produces a new success reply, which comes back into this
                // method and reschedules.
                TimerHandler.AddTimer("TIMEOFFER_Refresh", shortestSpecialOfferDuration, () =>  {
				    MessageHub.Publish(new GetTimedOffersMsg(this, UserAccount.CurrentCar));
			    });
		    }

		    // Raised after the timers are updated, so listeners that read the timer handler see
		    // the new values.
		    OnTimedOffersReceived(timedOfferRefreshResults);
	    }
    }
}
