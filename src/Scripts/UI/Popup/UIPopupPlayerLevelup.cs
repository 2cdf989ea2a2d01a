using Happy.UI;
using UnityEngine;
using Zenject;

namespace Crashers
{
	/// <summary>
	/// The level-up popup (popup id PlayerLevelup, shown by the hideout, the upgrade screen, the zone map and the arena
	/// while the player has a level's reward to claim): the new level and its reward; the first button claims the
	/// reward on the server (ClaimLevelUpMsg, which credits the currency) and closes the popup.
	/// </summary>
	public class UIPopupPlayerLevelup : UIPopupButtonText {

		[Inject]
		private UserAccount UserAccount;

		[Inject]
		private IAudioController AudioController;

		[SerializeField]
		private HappyText LevelText;

		[SerializeField]
		private HappyText SoftCurrencyText;

		[SerializeField]
		private HappyText HardCurrencyText;

		public override void Init( PopupInfo popupInfo )
		{
			base.Init( popupInfo );

			PlayerExperienceData experience = UserAccount.ExperienceData;
			Currency reward = experience.UnclaimedCurrency ?? new Currency( 0, 0 );
			LevelText.text = experience.Level.ToString();
			SoftCurrencyText.text = reward.SoftCurrency.ToString();
			HardCurrencyText.text = reward.HardCurrency.ToString();

			AudioController.Play( AudioItems.UI_LevelUp_PopUp );
			Buttons[0].onClick.AddListener( Claim );
		}

		public void Claim()
		{
			MessengerHub.Publish( new ClaimLevelUpMsg( this ) );
			Close();
		}
	}
}
