/*
 * Fills the versus screen with the player's and opponent's pilot, car name, car image, rounded
 * impact force and installed powerup icons, plus the sponsor logo. Init runs when UI_Versus raises
 * OnDataReady, and OnHideStarted makes the continue button visible. Handlers are attached while
 * the component is enabled and removed when it is disabled. The continue button hands control back
 * to UI_Versus to start the race.
 */
using Foundation;
using Happy.Audio;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Happy.UI;
using Happy.Messages;
using Crashers.GameStates;
using Happy.Tutorials;
using Zenject;
using Happy.Feedback_;

namespace Crashers
{
    public class UIVersus_Fraction : MonoBehaviour
    {
        public UI_Versus UI_Versus;
        public GameObject ContinueButtonObject;

        // Stats - Player
        public Text PlayerPilotName;
        public Text PlayerCarNameText;
        public Text PlayerImpactForceText;
        public HappySpriteSelectorBase PlayerCarImage;
        public List<HappySpriteSelector> PlayerPowerups;
        public List<Text> PlayerPowerupTexts;

        // Stats - Opponent
        public Text OpponentPilotName;
        public Text OpponentCarNameText;
        public Text OpponentImpactForceText;
        public HappySpriteSelectorBase OpponentCarImage;
        public List<HappySpriteSelector> OpponentPowerups;
        public List<Text> OpponentPowerupTexts;

        // Sponsor Logo
        public UI_SponsorDisplay Sponsor;

        //===============================================================

        #region Init
        /// <summary>
        /// Initializes all things visible related to player or opponent
        /// </summary>
        public void Init()
        {
            // Without UI_Versus there is nothing to read, so the error is logged and no field is
            // filled.
            if (UI_Versus == null)
            {
                UnityEngine.Debug.LogError("CRAS-10025 UI_Versus " + UI_Versus);
                return;
            }
            string strIF = UI_Versus.LocalizedIFLabel;
            string strPilot = UI_Versus.LocalizedPilotLabel;

            // Set player's stats
            PlayerCarNameText.text = UI_Versus.PlayerCarName;
            // Texts are built as the localized label, a colon and the value, for example "Pilot: "
            // followed by the name.
            PlayerPilotName.text = strPilot + ": " + UI_Versus.PlayerPilotName;
            PlayerCarImage.IconId = UI_Versus.PlayerCarImageId;
            // The impact force is rounded to the nearest integer before display, so 1234.6 shows
            // as 1235.
            PlayerImpactForceText.text = strIF + ": " + Mathf.RoundToInt(UI_Versus.PlayerImpactForce);

            // If the player's powerups list is null, Init stops here, which leaves the opponent
            // fields and the sponsor unset.
            if (UI_Versus.PlayerInstalledPowerups == null)
            {
                UnityEngine.Debug.LogError("CRAS-10025 PlayerInstalledPowerups " + UI_Versus.PlayerInstalledPowerups);
                return;
            }
            
            // Power ups
            foreach (var powerupInfo in UI_Versus.PlayerInstalledPowerups)
            {
                // Powerup categories start at 1, so category 1 fills slot 0; each category needs a
                // matching entry in both lists. The icon id gets an "_Active" suffix.
                PlayerPowerups[powerupInfo.Category - 1].IconId = powerupInfo.IconId + "_Active";
                // Player powerup texts are enabled but emptied, while the opponent's matching
                // texts below are disabled.
                PlayerPowerupTexts[powerupInfo.Category - 1].enabled = true;
                PlayerPowerupTexts[powerupInfo.Category - 1].text = string.Empty;
            }

            // Set opponent's stats
            OpponentCarNameText.text = UI_Versus.OpponentCarName;
            OpponentPilotName.text = strPilot + ": " + UI_Versus.OpponentPilotName;
            OpponentCarImage.IconId = UI_Versus.OpponentCarImageId;
            OpponentImpactForceText.text = strIF + ": " + Mathf.RoundToInt(UI_Versus.OpponentImpactForce);

            // Opponent's power ups
            foreach (var powerupInfo in UI_Versus.OpponentInstalledPowerups)
            {
                OpponentPowerups[powerupInfo.Category - 1].IconId = powerupInfo.IconId + "_Active";
                OpponentPowerupTexts[powerupInfo.Category - 1].enabled = false;
                OpponentPowerupTexts[powerupInfo.Category - 1].text = string.Empty;
            }

            // Sponsor logo
            Sponsor.Init(false);
        }

        void OnEnable()
        {
            // Removing before adding keeps each handler attached at most once, even if OnEnable
            // runs again.
            DisconnectEvents();
            ConnectEvents();
        }

        void OnDisable()
        {
            DisconnectEvents();
        }

        private void ConnectEvents()
        {
            UI_Versus.OnHideStarted += ShowContinueButton;
            // Each OnDataReady raised while enabled re-runs Init, so the screen shows the latest
            // data.
            UI_Versus.OnDataReady += Init;
        }

        private void DisconnectEvents()
        {
            UI_Versus.OnHideStarted -= ShowContinueButton;
            UI_Versus.OnDataReady -= Init;
        }

        private void ShowContinueButton()
        {
            ContinueButtonObject.SetActive(true);
        }

        /// <summary>
        /// Forwards the continue button press to UI_Versus, which starts the race.
        /// </summary>
        public void ContinueToRace()
        {
            UI_Versus.ContinueToRace ();
        }
        #endregion

    }
}
