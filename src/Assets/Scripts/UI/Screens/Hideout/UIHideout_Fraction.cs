/*
 * Shows the hideout. On Start it instantiates the "CarPresentation3d" asset for the 3D car view,
 * wires drag rotation and tap events, and fills the stat header, stat sliders, power-up icons and
 * sponsor icon. UpdateCurrentCarValues compares the account car's stats with the preview car's
 * stats from UI_Hideout. It writes the rounded differences as text and sets overlapping slider
 * pairs scaled by the weight class maxima. It reruns when car stats change or an upgrade succeeds.
 * OnDestroy detaches the car from the view and releases the instantiated environment through the
 * same asset provider.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Happy.UI;
using Happy.Systems;
using Zenject;
using Happy.Messages;
using Happy.Localization;

namespace Crashers
{
	public class UIHideout_Fraction : MonoBehaviour
	{
		public UI_Hideout HideoutUI;
		
		[Inject]
		private UserAccount UserAccount;
		[Inject]
		private IAssetProvider AssetProvider;
		[Inject]
		private IBalanceDataProvider BalanceDataProvider;
		[Inject]
		private IDevSettings DevSettings;
		[Inject]
		private CarProvider CarProvider;
		[Inject]
		private IUnlockSystem<UnlockId> UnlockSystem;

		public Animator MainAnimator;

		public HappyAnimatedDuochromeSlider ForceSlider;
		public HappyAnimatedDuochromeSlider ForceDiffSlider;
		public HappyAnimatedDuochromeSlider PowerSlider;
		public HappyAnimatedDuochromeSlider PowerDiffSlider;
		public HappyAnimatedDuochromeSlider ArmorSlider;
		public HappyAnimatedDuochromeSlider ArmorDiffSlider;
		public HappyAnimatedDuochromeSlider OffenseSlider;
		public HappyAnimatedDuochromeSlider OffenseDiffSlider;
		
		public HappySpriteSelector ActiveSponsorIcon;
		public HappySpriteSelector[] PowerupIcons;
		public Text[] PowerupTexts;
		
		public Text ForceValueChangeText;
		public Text OffenseValueChangeText;
		public Text ArmorValueChangeText;
		public Text PowerValueChangeText;
		
		public Text CurrentForceText;
		public Text CurrentOffenseValueText;
		public Text CurrentArmorValueText;
		public Text CurrentPowerValueText;

		[SerializeField]
		private UI_ShopSpecialsButton ShopSpecialsButton;
		
		/// <summary>
		/// Taken from the instantiated environment in LoadHideoutEnvironment; OnDestroy and the
		/// drag handlers use it, so Start must have run first.
		/// </summary>
		private CarPresentationView CarPresentationView;
		private GameObject LoadedEnvironment;
		
		public Vector3 CarRotationPerPixel;
		public HappyDragPanel CarRotationDragPanel;
		public HappyScreenToWorldButton ScreenToWorldButton;


		private const string EMPTY_POWERUP_ICON_ID = "DW_Powerup_Empty";
		private const string EMPTY_SPONSOR_ICON_ID = "Sponsor_Empty";
		
		private void ActivateLoadedAssets()
		{
			LoadHideoutEnvironment();
		}
		
		private void LoadHideoutEnvironment()
		{
			// Instantiated with this class's type, and OnDestroy releases it with the same type.
			GameObject loadedHideout = AssetProvider.Instantiate( "CarPresentation3d", this.GetType() );
			LoadedEnvironment = loadedHideout;
			
			this.CarPresentationView = loadedHideout.GetComponent<CarPresentationView>();
		}
		
		private bool IsLoadedPlayerCarUpToDate()
		{
			CarConfig presentedCar = this.CarPresentationView.CurrentCarConfig;
			CarConfig playerCar = this.UserAccount.CurrentCar;
			// False when the view has no car yet; otherwise true only when both configs share an
			// AssetId.
			return presentedCar != null && presentedCar.AssetId == playerCar.AssetId;
		}
		
		void Start() {
			this.ShopSpecialsButton.Hide();
			ActivateLoadedAssets();
			
			ConnectEvents();
			UpdateCurrentCarValues();
		}
		
		public void WriteDiffIntoText (float currentValue, float newValue, Text text, bool round = true)
		{
			float diff = newValue - currentValue;
			if(round)
			{
				// With rounding, each value is rounded before subtracting: current 10.4 and new
				// 11.6 become 10 and 12, giving "+2" rather than 1.2.
				diff = Mathf.Round(newValue) - Mathf.Round(currentValue);
			}
			// Positive differences are white with a "+", and negative ones are red with their own
			// minus sign. A zero difference clears the text and leaves its colour as it was.
			if(diff > 0)
			{
				text.color = Color.white;
				text.text = "+" + diff.ToString();
			}
			else if(diff < 0)
			{
				text.color = Color.red;
				text.text = "" + diff.ToString(); //negative sign is included as part of value
			}
			else
			{
				text.text = string.Empty;
			}
		}
		
		public void SetStatSliderValue (float userCarValue, float newCarValue, float maxValue, HappyAnimatedDuochromeSlider valueSlider, HappyAnimatedDuochromeSlider diffSlider)
		{
			// The lower value fills valueSlider and the higher fills diffSlider, both as a
			// fraction of maxValue, so the gap shows the change. With max 100, user 40 and new 60
			// give 0.4 and 0.6 in white; new 30 gives 0.3 and 0.4 in red.
			if(newCarValue > userCarValue)
			{
				valueSlider.Value = userCarValue / maxValue;
				diffSlider.Value = newCarValue / maxValue;
				diffSlider.Image.ColorB = Color.white;
			}
			else
			{
				valueSlider.Value = newCarValue / maxValue;
				diffSlider.Value = userCarValue / maxValue;
				
				// Equal values leave diffSlider's ColorB as the previous call set it.
				if(newCarValue < userCarValue)
				{
					diffSlider.Image.ColorB = Color.red;
				}
			}
		}
		
		private void UpdateCurrentCarValues()
		{
			CarStats accountCarStats = HideoutUI.AccountCarStats;
			CarStats previewCarStats = HideoutUI.PreviewCarStats;
			
			// The header shows preview stats when the preview flag is set and account stats
			// otherwise, but the diff texts and sliders below always compare account against
			// preview.
			if(HideoutUI.ShowPreviewStatValues)
			{
				/* HEADER STATS */
				CurrentOffenseValueText.text = Mathf.RoundToInt(previewCarStats.Power).ToString();
				CurrentArmorValueText.text = Mathf.RoundToInt(previewCarStats.Armor).ToString();
				CurrentPowerValueText.text = Mathf.RoundToInt(previewCarStats.Handling).ToString();
				CurrentForceText.text = Mathf.RoundToInt(previewCarStats.ImpactForceMaxStatic).ToString();
			}
			else
			{
				/* HEADER STATS */
				CurrentOffenseValueText.text = Mathf.RoundToInt(accountCarStats.Power).ToString();
				CurrentArmorValueText.text = Mathf.RoundToInt(accountCarStats.Armor).ToString();
				CurrentPowerValueText.text = Mathf.RoundToInt(accountCarStats.Handling).ToString();
				CurrentForceText.text = Mathf.RoundToInt(accountCarStats.ImpactForceMaxStatic).ToString();
			}
			
			// The maxima come from the balance entry keyed by the active car's weight class name,
			// and the Power slider uses MaxHandling as its maximum.
			WeightclassBalanceData balanceData = BalanceDataProvider.WeightclassBalanceData[HideoutUI.ActiveCarWeightClass().ToString()];
			
			float maxSpeedValue = balanceData.MaxHandling;
			float maxPowerValue = balanceData.MaxPower;
			float maxArmorValue = balanceData.MaxArmor;
			float maxForceValue = balanceData.ImpactForceMaxStatic;
			
			WriteDiffIntoText(accountCarStats.ImpactForceMaxStatic, previewCarStats.ImpactForceMaxStatic, ForceValueChangeText);
			WriteDiffIntoText(accountCarStats.Power, previewCarStats.Power, OffenseValueChangeText);
			WriteDiffIntoText(accountCarStats.Armor, previewCarStats.Armor, ArmorValueChangeText);
			WriteDiffIntoText(accountCarStats.Handling, previewCarStats.Handling, PowerValueChangeText);
			
			SetStatSliderValue(accountCarStats.ImpactForceMaxStatic, previewCarStats.ImpactForceMaxStatic, maxForceValue, ForceSlider, ForceDiffSlider);
			SetStatSliderValue(accountCarStats.Power, previewCarStats.Power, maxPowerValue, OffenseSlider, OffenseDiffSlider);
			SetStatSliderValue(accountCarStats.Armor, previewCarStats.Armor, maxArmorValue, ArmorSlider, ArmorDiffSlider);
			SetStatSliderValue(accountCarStats.Handling, previewCarStats.Handling, maxSpeedValue, PowerSlider, PowerDiffSlider);
			
			/* POWERUPS / SPONSORS */
			UpdatePowerupIcons();
			UpdateSponsorIcon();
		}

		private void UpdatePowerupIcons()
		{
			List<PowerUpInfo> powerUps = HideoutUI.GetUnlockedPowerups();
			
			// PowerupTexts must be at least as long as PowerupIcons. With three icons and two
			// unlocked power-ups, slots 0 and 1 show the icon id plus "_Active" and the charges,
			// and slot 2 shows the empty icon with its text hidden.
			for (int i = 0; i < PowerupIcons.Length; i++) {					
				if (i < powerUps.Count) {
					PowerupIcons[i].IconId = powerUps[i].IconId + "_Active";
					PowerupTexts[i].enabled = true;
					PowerupTexts[i].text = powerUps[i].Charges.ToString();
				}
				else {
					PowerupTexts[i].enabled = false;
					PowerupIcons[i].IconId = EMPTY_POWERUP_ICON_ID;
				}
			}
		}

		private void UpdateSponsorIcon ()
		{
			SponsorInfo sponsor = HideoutUI.GetActiveSponsor();
			// With no active sponsor, the empty sponsor icon is shown.
			ActiveSponsorIcon.IconId = sponsor == null ? EMPTY_SPONSOR_ICON_ID : sponsor.IconId + "_Active";
		}

		void OnDestroy()
		{
			DisconnectEvents();
			
			// The car is disconnected from the view before the environment holding the view is
			// released.
			this.CarPresentationView.DisconnectCar( true );
			
			if( LoadedEnvironment != null ) 
			{
				AssetProvider.Release( LoadedEnvironment, this.GetType() );
			}
		}

		private void OnCarRotateBegin( UnityEngine.EventSystems.PointerEventData eventData )
		{
			// The view's own rotation stops while the player drags and continues when the drag
			// ends.
			this.CarPresentationView.StopRotation();
		}		
		private void OnCarRotateDelta( UnityEngine.EventSystems.PointerEventData eventData )
		{
			// Only horizontal drag is used: 10 pixels with a per-pixel vector of (0, 0.5, 0)
			// rotate the car by (0, 5, 0).
			this.CarPresentationView.RotateBy(eventData.delta.x * CarRotationPerPixel);
		}		
		private void OnCarRotateEnd( UnityEngine.EventSystems.PointerEventData eventData )
		{
			this.CarPresentationView.ContinueRotation();
		}
		
		private void ConnectEvents() 
		{
			HideoutUI.OnCarStatsChanged += HideoutUI_OnCarStatsChanged;
			// OnUpgradeSucceeded is attached on the UI_Hideout type, not on the HideoutUI
			// instance.
			UI_Hideout.OnUpgradeSucceeded += UpdateCurrentCarValues;
			CarRotationDragPanel.OnDragBegin += OnCarRotateBegin;
			CarRotationDragPanel.OnDragDelta += OnCarRotateDelta;
			CarRotationDragPanel.OnDragEnd += OnCarRotateEnd;
			ScreenToWorldButton.OnPointerClickOnOverWorldElement += StartCarSpecialAnimation;
			HideoutUI.OnTimedOffersReceived += HandleReceivedTimedOffers;
		}
		
		void HideoutUI_OnCarStatsChanged (CarStats obj)
		{
			UpdateCurrentCarValues();
		}

		private void DisconnectEvents() 
		{
			CarRotationDragPanel.OnDragBegin -= OnCarRotateBegin;
			CarRotationDragPanel.OnDragDelta -= OnCarRotateDelta;
			CarRotationDragPanel.OnDragEnd -= OnCarRotateEnd;
			UI_Hideout.OnUpgradeSucceeded -= UpdateCurrentCarValues;
			ScreenToWorldButton.OnPointerClickOnOverWorldElement -= StartCarSpecialAnimation;
			HideoutUI.OnTimedOffersReceived -= HandleReceivedTimedOffers;
		}
		
        private void StartCarSpecialAnimation (GameObject affectedObject)
        {
            // Only taps on objects tagged "Car" start the player car's hideout special animation.
            if (affectedObject.tag == "Car")
            {
                Car playerCar = this.CarProvider.GetCar(Crashers.CarProvider.CarRole.Player);
                playerCar.AnimationController.PlayHideoutSpecialAnimation();
            }
        }

        private void StopCarSpecialAnimation (GameObject affectedObject)
        {
            Car playerCar = this.CarProvider.GetCar(Crashers.CarProvider.CarRole.Player);
            playerCar.AnimationController.StopHideoutSpecialAnimation();
        }

        private void HandleReceivedTimedOffers (GetTimedOffersMsg.Success msg)
		{
			
		}

		private void UpdateShopSpecialButton(int durationInSeconds)
		{

			ShopSpecialsButton.Show();
			ShopSpecialsButton.ShowDuration(durationInSeconds);
		}
	}
}
