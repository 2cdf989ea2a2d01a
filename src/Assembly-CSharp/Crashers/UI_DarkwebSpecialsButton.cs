/*
 * Highlights a button and shows a countdown for a timed offer through ShowOffer, while Hide
 * removes the highlight and hides the duration display.
 */
using Happy.UI;
using UnityEngine;
namespace Crashers
{
	public class UI_DarkwebSpecialsButton : MonoBehaviour
	{
		[SerializeField]
		private HappyButton DarkwebButton;
		
		[SerializeField]
		private GameObject DurationObject;
		
		[SerializeField]
		private UI_SecondsCounter DurationCounter;
		
		
		public void ShowOffer(int durationInSeconds)
		{
			DarkwebButton.Highlight(true);
			DurationObject.SetActive(true);
			DurationCounter.StartCountdown(durationInSeconds, null);
		}
		
		public void Hide()
		{
			DarkwebButton.Unhighlight();
			DurationObject.SetActive(false);
		}
	}
	
}
