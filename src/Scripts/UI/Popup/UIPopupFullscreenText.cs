/*
 * Before showing, builds a key by appending a number from the random generator to LoadingText and
 * shows its localized text.
 */
using Happy;
using UnityEngine;
using Zenject;
using Happy.Random;
using Happy.Localization;
using Happy.UI;

namespace Crashers
{
	public class UIPopupFullscreenText : UIPopupBase
	{
		[Inject]
		private ILocalizationService LocalizationService;

		public HappyText LoadingSpinnerText;

		public override void Show()
		{
			RandomNumberGenerator random = new RandomNumberGenerator();
			LoadingSpinnerText.text = LocalizationService.GetLocalizedText("LoadingText" + random.Int(1, 7));

			base.Show();
		}
	}
}
