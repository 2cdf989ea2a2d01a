using UnityEngine.UI;
using Zenject;

namespace Crashers
{
	/// <summary>
	/// The level-up popup (popup id PlayerLevelup): the player's new level and the currency the level-up earned; its
	/// button claims that currency from the server (ClaimLevelUpMsg) and closes the popup.
	/// </summary>
	public class UIPopupLevelUp : UIPopupButtonText
	{
		[Inject]
		private UserAccount UserAccount;

		public Text Level;
		public Text SoftCurrencyReward;
		public Text HardCurrencyReward;

		public override void Init(PopupInfo popupInfo)
		{
			base.Init(popupInfo);

			Level.text = UserAccount.ExperienceData.Level.ToString();
			SoftCurrencyReward.text = UserAccount.ExperienceData.UnclaimedCurrency.SoftCurrency.ToString();
			HardCurrencyReward.text = UserAccount.ExperienceData.UnclaimedCurrency.HardCurrency.ToString();
			Buttons[0].onClick.AddListener(Claim);
		}

		private void Claim()
		{
			MessengerHub.Publish(new ClaimLevelUpMsg(this));
			Close();
		}
	}
}
