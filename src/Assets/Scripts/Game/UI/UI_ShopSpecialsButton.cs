/*
 * Controls the shop specials button. It shows or hides the button, runs a countdown of the offer's
 * remaining time through UI_SecondsCounter, and shows a highlight star for offers the player
 * hasn't seen. ShowHighlightStar records the offer id and whether the account lists it as seen.
 * SetShopOfferAsSeen then publishes a mark-as-seen message only when that recorded flag is false.
 */
using Happy.Messages;
using Happy.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Crashers
{
	public class UI_ShopSpecialsButton : MonoBehaviour
	{
		[SerializeField] HappyButton Button;
		[SerializeField] GameObject DurationControls;
		[SerializeField] UI_SecondsCounter DurationCounter;
		[SerializeField] UI_HighlightStar HighlightStar;

		private string SpecialOfferId;
		private bool OfferHasBeenSeen;
		private bool showOnAwake;

		[Inject] IHappyMessengerHub MessageHub;
		[Inject] UserAccount UserAccount;

		public void Show()
		{
			gameObject.SetActive(true);

			Button.Highlight(true);

			showOnAwake = true;
		}

		public void Hide()
		{
			showOnAwake = false;
			gameObject.SetActive(false);
		}

		public void ShowDuration(int durationInSeconds)
		{
			DurationControls.SetActive(true);
			DurationCounter.StartCountdown(durationInSeconds);   
		}

		public void HideDuration()
		{
			DurationControls.SetActive(false);
		}

		/// <summary>
		/// Linear search of the account's seen list; a null list counts as not seen, so the star
		/// shows.
		/// </summary>
		public void ShowHighlightStar(string offerId)
		{
			bool offerHasBeenSeen = false;
			if(UserAccount.SpecialOffersSeen != null)
			{
				foreach(var offer in UserAccount.SpecialOffersSeen)
				{
					if(offerId == offer.SpecialOfferId)
					{
						offerHasBeenSeen = true;
						break;
					}
				}
			}

			SpecialOfferId = offerId;
			OfferHasBeenSeen = offerHasBeenSeen;

			if(offerHasBeenSeen)
			{
				HighlightStar.Hide();
			}
			else
			{
				HighlightStar.Show();
			}
		}

		/// <summary>
		/// Relies on ShowHighlightStar having run first; before that the id is null and the flag is
		/// false.
		/// </summary>
		public void SetShopOfferAsSeen()
		{
			if(!OfferHasBeenSeen)
			{
				MessageHub.Publish(new MarkShopSpecialOfferAsSeenMsg(this, SpecialOfferId));
			}
		}
	}
}
