using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using Happy.Localization;
using Zenject;

namespace Crashers
{
    /// <summary>
    /// The versus loading screen (asset "UI_Versus") shown while the race loads: the player's and the opponent's car,
    /// pilot, impact force and power-ups (shown by UIVersus_Fraction); once the race is loaded (PrepareHide) it offers
    /// to continue and waits until the player does.
    /// </summary>
    public class UI_Versus : UIScreen
    {
        private const string IF_LABEL_ID = "UI_VERSUS_IMPACTFORCE_SHORT";
        private const string PILOT_LABEL_ID = "UI_VERSUS_PILOT";

        [Inject] private UserAccount UserAccount;
        [Inject] private ILocalizationService LocalizationService;
        [Inject] private Crashers.PowerUps.PowerUpFactory PowerUpFactory;

        public event Action OnDataReady = delegate { };
        public event Action OnHideStarted = delegate { };

        private FinishableAction ContinueAction;

        public string LocalizedIFLabel
        {
            get { return LocalizationService.GetLocalizedText(IF_LABEL_ID); }
        }

        public string LocalizedPilotLabel
        {
            get { return LocalizationService.GetLocalizedText(PILOT_LABEL_ID); }
        }

        public string PlayerCarName
        {
            get { return LocalizationService.GetLocalizedText(UserAccount.CurrentCar.CarId); }
        }

        public string PlayerPilotName
        {
            get { return UserAccount.PlayerName; }
        }

        public string PlayerCarImageId
        {
            get { return UserAccount.CurrentCar.AssetId; }
        }

        public float PlayerImpactForce
        {
            get { return UserAccount.CurrentCar.CalculateTotalImpactForceFromCarConfig(PowerUpFactory); }
        }

        public List<PowerUpInfo> PlayerInstalledPowerups
        {
            get
            {
                return UserAccount.EquippedPowerups.Values
                    .Select(id => UserAccount.GetPowerupInfoById(id))
                    .Where(info => info != null)
                    .ToList();
            }
        }

        private OpponentData Opponent
        {
            get { return UserAccount.SelectedRaceData.Opponent; }
        }

        public string OpponentCarName
        {
            get { return LocalizationService.GetLocalizedText(Opponent.CarId); }
        }

        // the opponent's pilot by its localized id, as the result screen names it
        public string OpponentPilotName
        {
            get { return LocalizationService.GetLocalizedText(Opponent.PilotId); }
        }

        public string OpponentCarImageId
        {
            get { return Opponent.AssetId; }
        }

        public float OpponentImpactForce
        {
            get { return Opponent.ImpactForceMAX; }
        }

        public List<PowerUpInfo> OpponentInstalledPowerups
        {
            get { return Opponent.Powerups ?? new List<PowerUpInfo>(); }
        }

        public override void Show()
        {
            base.Show();
            OnDataReady();
        }

        /// <summary>
        /// The race is loaded: offers to continue; the task is done once the player continues.
        /// </summary>
        public Task PrepareHide()
        {
            ContinueAction = new FinishableAction();
            Task task = new Task(() => OnHideStarted(), ContinueAction);
            task.Start();
            return task;
        }

        public void ContinueToRace()
        {
            if (ContinueAction == null)
            {
                return;
            }
            FinishableAction action = ContinueAction;
            ContinueAction = null;
            action.OnFinish();
        }
    }
}
