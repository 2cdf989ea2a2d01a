using UnityEngine;
using Zenject;
using Happy.Localization;
using Happy.Messages;
using Happy.UI;

namespace Crashers
{
    /// <summary>
    /// The expanded info of a main (campaign) race on the zone map (opened by UI_RaceInfoPanel): the player's current
    /// car against the selected race's opponent, each with its impact force (the player's with the equipped power-ups);
    /// another car chosen meanwhile is shown at once.
    /// </summary>
    public class UI_ExpandedMainRaceInfo : MonoBehaviour
    {
        [Inject] UserAccount UserAccount;
        [Inject] Crashers.PowerUps.PowerUpFactory PowerUpFactory;
        [Inject] IHappyMessengerHub MessageHub;

        private HappyMessageSubscriptionToken SelectCarSuccessToken;

        public LocalizedText TxtPlayerCarName;
        public HappyText TxtPlayerImpactForce;
        public LocalizedText TxtOpponentCarName;
        public HappyText TxtOpponentImpactForce;

        [PostInject]
        void ConnectEvents()
        {
            SelectCarSuccessToken = MessageHub.Subscribe<SelectCarMsg.Success>(msg => Initialize());
        }

        void OnDestroy()
        {
            MessageHub.Unsubscribe<SelectCarMsg.Success>(SelectCarSuccessToken);
        }

        public void Initialize()
        {
            RaceData raceData = UserAccount.SelectedRaceData;
            if (raceData == null)
            {
                return;
            }

            TxtPlayerCarName.SetTextId(UserAccount.CurrentCar.CarId);
            TxtPlayerImpactForce.text = Mathf.RoundToInt(UserAccount.CurrentCar.CalculateTotalImpactForceFromCarConfig(PowerUpFactory)).ToString();
            TxtOpponentCarName.SetTextId(raceData.Opponent.CarId);
            TxtOpponentImpactForce.text = Mathf.RoundToInt(raceData.Opponent.ImpactForceMAX).ToString();
        }
    }

    /// <summary>
    /// The main (campaign) race's info entries.
    /// </summary>
    public static class MainCampaignRaceInfoEntry
    {
        private const string PILOT_PREFIX = "Pilot_";
        private const string CHARACTER_PREFIX = "Char_";

        /// <summary>
        /// The character image of a pilot: "Pilot_X" is drawn by "Char_X".
        /// </summary>
        public static string GetCharacterImageIdFromPilotId(string pilotId)
        {
            if (pilotId.StartsWith(PILOT_PREFIX))
            {
                pilotId = pilotId.Substring(PILOT_PREFIX.Length);
            }
            return CHARACTER_PREFIX + pilotId;
        }
    }
}
