/*
 * When shown, fills the share headline and description from localization and puts the localized
 * name of the selected weight class in place of [zone]. Because both texts are then set, the base
 * Share keeps them instead of reloading them.
 */
using Happy.Localization;
using UnityEngine;
using Zenject;

namespace Crashers
{
	public class UIPopupZoneShare : UIPopupSharable
	{
		[Inject]
		private UserAccount UserAccount;
        [Inject]
		private ILocalizationService LocalizationService;

		public override void Show()
		{
			string title = LocalizationService.GetLocalizedText(ShareTitleLocId);
			string desc = LocalizationService.GetLocalizedText(ShareDescLocId);
			string zone = LocalizationService.GetLocalizedText(UserAccount.CurrentlySelectedWeightClass.ToString());
			
			desc = desc.Replace ("[zone]", zone);
					
			SetShareHeadline(title);
			SetShareDescription(desc);
					
			base.Show();
		}
	}
}
