/*
 * Fills one day panel of the daily bonus popup. SetDay and SetReward write the title, amount,
 * description, icons and claim sound from a drop-table entry. SetClaimed, SetActive and SetFuture
 * set Animator bools for the day's state. Claim swaps in the reward material's icon, sets the
 * Claimed bool and returns a Task for the caller to wait on. Sprite base sizes are cached on first
 * use, so later SetReward calls scale from the same size.
 */
using Foundation;
using Happy.Feedback_;
using Happy.Localization;
using Happy.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Crashers.FractionReplacements
{
	public class UIDailyBonus_DayPanel_Fraction : MonoBehaviour
	{
		private const string LOG_TAG = "UIDailyBonus_DayPanel_Fraction";
	
		[Inject]
		private ILocalizationService LocalizationService;
		[Inject]
		private IBalanceDataProvider BalanceData;

		public Animator Animator;
		public TriggerableSound ClaimSound;
		public Text Title;
		public Text Amount;
		public HappySpriteSelector PostClaimSprite;
		public HappySpriteSelector PreClaimSprite;
		public Text Description;
		
		/// <summary>
		/// Captured from the sprites' sizeDelta the first time a power-up reward is shown and
		/// reused afterwards, so the 0.72 scale never compounds: a 100x100 base stays 72x72 however
		/// many times SetReward runs.
		/// </summary>
		private Vector2? PreClaimBaseSize;
		private Vector2? PostClaimBaseSize;
		
		public void SetDay(int day) 
		{
			// day is zero-based, so day 0 shows the localized text followed by " 1".
			Title.text = LocalizationService.GetLocalizedText("DailyPopup_Day") + " " + (day + 1);
		}
		
		public void SetAmount(int amount) 
		{
			Amount.text = amount.ToString();
		}
		
		public Task Claim(RewardData reward) 
		{
			// Only the first material the dictionary enumerates sets the icon; with no materials
			// the icon set by SetReward stays.
			foreach (MaterialData materialData in reward.RewardMaterials.Values) {
				PostClaimSprite.IconId = materialData.ImgId;
				break;
			}
			
			AnimationStateUtils animationUtils = new AnimationStateUtils(Animator);
			Animator.SetBool("Claimed", true);		
			// The returned Task comes from AnimationStateUtils for the "Triggered" and "Claimed"
			// state pair, and the popup waits on it before swapping its buttons.
			Task claimTask = animationUtils.CreateTransitionTask("Triggered", "Claimed");
			return claimTask;
		}
		
		public void SetReward( DropTableData reward ) 
		{
			string rewardType = reward.Type;
			string rewardName = reward.Name;
			// Only Min is shown, so a range such as Min 5, Max 10 shows 5 and logs a warning.
			int amount = reward.Min;
			
			if( reward.Max != reward.Min ) 
			{
				Feedback.Warning( LOG_TAG, "Ignoring random amount range for Daily Bonus reward, showing only min" );
			}
			
			// Throws for any name GetClaimTypeFromName does not map, before any text or image is
			// changed.
			ClaimType claimType = GetClaimTypeFromName(rewardName);
			SetClaimSoundByType(claimType);
			HideAllImages();
			
			string descriptionText = "DailyBonus_" + LocalizationService.GetLocalizedText(rewardType);
			
			PreClaimSprite.IconId = rewardName;
			PostClaimSprite.IconId = rewardName;
			Amount.enabled = true;
			
			// Power-up and drop-table rewards found in the balance power-ups use that power-up's
			// title and shrink both sprites to 72% of their base size. Other names in this branch
			// are localized by their own name, and every other type uses "DailyBonus_" plus the
			// name.
			if (rewardType == "PowerUp" || rewardType == "DropTable") {
				if (BalanceData.PowerUps.ContainsKey(rewardName)) {
					descriptionText = LocalizationService.GetLocalizedText(BalanceData.PowerUps[rewardName].LocalizedTitleId);
					//resize images
					if (!PreClaimBaseSize.HasValue) PreClaimBaseSize = ((RectTransform)PreClaimSprite.transform).sizeDelta;
					if (!PostClaimBaseSize.HasValue) PostClaimBaseSize = ((RectTransform)PostClaimSprite.transform).sizeDelta;
					((RectTransform)PreClaimSprite.transform).sizeDelta = PreClaimBaseSize.Value * 0.72f;
					((RectTransform)PostClaimSprite.transform).sizeDelta = PostClaimBaseSize.Value * 0.72f;
				} else {
					descriptionText = LocalizationService.GetLocalizedText(rewardName);
				}
			} else {
				descriptionText = LocalizationService.GetLocalizedText("DailyBonus_" + rewardName);
			}
			
			PreClaimSprite.gameObject.SetActive( true );
			Description.text = descriptionText;
			
			SetAmount(amount);
		}
		
		private void SetClaimSoundByType( ClaimType claimType )
		{
			// Without a ClaimSound the claim type is not looked at here and the method only logs.
			if (ClaimSound == null) 
			{
				Debug.LogError( "No ClaimSound referenced on Popup Daily Bonus", this);
				return;
			}
			
			switch( claimType )
			{
			case ClaimType.SoftCurrency:
				ClaimSound.AudioItem = AudioItems.UI_Claim_Credits;
				ClaimSound.AudioItemName = AudioItems.UI_Claim_Credits.ToString();
				break;
			case ClaimType.HardCurrency:
				ClaimSound.AudioItem = AudioItems.UI_Claim_Gold;
				ClaimSound.AudioItemName = AudioItems.UI_Claim_Gold.ToString();
				break;
			case ClaimType.PUp:
				ClaimSound.AudioItem = AudioItems.UI_Claim_Material;
				ClaimSound.AudioItemName = AudioItems.UI_Claim_Material.ToString();
				break;
			default:
				// None and any value not listed above end here with an exception.
				throw new System.Exception( "Unhandled claim type: " + claimType.ToString() );
			}
		}
		
		public enum ClaimType
		{
			None = 0,
			SoftCurrency,
			HardCurrency,
			PUp
		}
	
		private ClaimType GetClaimTypeFromName(string name)
		{
			switch( name )
			{
			case "SoftCurrency":
				return ClaimType.SoftCurrency;
			case "HardCurrency":
				return ClaimType.HardCurrency;
			case "Turbo":
			case "NOS":
			case "Gasso":
			case "Plasmaficator":
			case "EezeeShift":
			case "FullAuto":
				return ClaimType.PUp;
			}
			
			throw new System.Exception( "Unhandled mapping to ClaimType: " + name );
		}
		
		/// <summary>
		/// Each of these three setters only sets one Animator bool to true; none of them clears a
		/// bool.
		/// </summary>
		public void SetClaimed()
		{
			Animator.SetBool("Claimed", true);
		}
		
		public void SetActive()
		{
			Animator.SetBool("Active", true);
		}
		
		public void SetFuture()
		{
			Animator.SetBool("Idle", true);
		}

		private void HideAllImages()
		{
			PreClaimSprite.gameObject.SetActive( false );
		}
	}
}
