/*
 * Shows the power-up bank entry button in the garage. After injection it subscribes to equip
 * messages, and it rebuilds itself on each message and once at start. It unsubscribes in
 * OnDestroy. A rebuild counts the account's active power-ups per category, then marks each
 * category slot in one of three ways: equipped (gold icon plus the equipped power-up's icon),
 * owned but not equipped (silver icon plus a highlight star), or empty. If any slot is equipped
 * the category group is shown, otherwise the plain button group is shown.
 */
using Happy.Messages;
using Happy.UI;
using UnityEngine;
using Zenject;

namespace Crashers
{
    public class UI_PUP_Bank_Button : MonoBehaviour
    {
        [Inject]
        private IHappyMessengerHub MessageHub;

        [Inject]
        private UserAccount UserAccount;

        [Inject]
        private IBalanceDataProvider BalanceData;

        public HappySpriteSelector[] CategorySelector;
        public UI_HighlightStar[] HighlightsSelector;
        public HappySpriteSelector[] PUPIconSelector;

        public GameObject ButtonGroup;
        public GameObject CategoryGroup;

        private HappyMessageSubscriptionToken EquippedUpdateSubscription;

        /// <summary>
        /// Rows follow slot order: row i is used for slot i. Column 0 is the silver icon for
        /// non-equipped slots and column 1 is the gold icon for equipped ones.
        /// </summary>
        private string[,] ICON_IDS = new string[,] { { "DW_Powerup_Category_Impact_Silver", "DW_Powerup_Category_Impact_Gold" }, { "DW_Powerup_Category_Ped_Silver", "DW_Powerup_Category_Ped_Gold" }, { "DW_Powerup_Category_Drive_Silver", "DW_Powerup_Category_Drive_Gold" } };

        private void ConnetEvents()
        {
            EquippedUpdateSubscription = MessageHub.Subscribe<SetEquipPowerMsg>(SetUI);
        }

        private void DisconnetEvents()
        {
            MessageHub.Unsubscribe<SetEquipPowerMsg>(EquippedUpdateSubscription);
        }

        public void OnDestroy()
        {
            DisconnetEvents();
        }

        [PostInject]
        private void Init()
        {
            ConnetEvents();
            // The message argument is never read by SetUI, so null is passed here to force the
            // first build.
            SetUI(null);
        }

        public void SetUI(SetEquipPowerMsg obj)
        {
            if (ButtonGroup == null || CategoryGroup == null)
            {
                return;
            }

            // Both groups are hidden first. If there is no account, the method returns with both
            // still hidden.
            ButtonGroup.SetActive(false);
            CategoryGroup.SetActive(false);

            var hasActive = false;

            if (UserAccount == null) return;

            // Maps a power-up category number to how many active power-ups share it. Only key
            // presence is read below.
            var classToCount = new System.Collections.Generic.Dictionary<int, int>();

            foreach (var ownedPowerup in UserAccount.ActivePowerUps)
            {
                if (classToCount.ContainsKey(ownedPowerup.Category))
                {
                    classToCount[ownedPowerup.Category] = classToCount[ownedPowerup.Category] + 1;
                }
                else
                {
                    classToCount[ownedPowerup.Category] = 1;
                }
            }

            for (var i = 0; i < CategorySelector.Length; i++)
            {
                // Slot index i is category i + 1, and the equipped lookup uses the key "C" plus
                // that number, for example "C1" for slot 0. The CategorySelector,
                // HighlightsSelector and PUPIconSelector arrays and ICON_IDS are all indexed by i,
                // so they must line up slot for slot.
                var cat = i + 1;
                if (UserAccount.EquippedPowerups.ContainsKey("C" + cat))
                {
                    if (HighlightsSelector[i] != null)
                    {
                        HighlightsSelector[i].Hide();
                    }
                    hasActive = true;
                    CategorySelector[i].SetInstant(ICON_IDS[i, 1]);

                    PUPIconSelector[i].gameObject.SetActive(true);
                    // The icon id comes from the balance data entry for the equipped power-up's
                    // id, with "_Active" added.
                    PUPIconSelector[i].SetInstant(BalanceData.PowerUps[UserAccount.EquippedPowerups["C" + cat]].IconId + "_Active");
                }
                else if (classToCount.ContainsKey(cat))
                {
                    if (HighlightsSelector[i] != null)
                    {
                        // The star prompts the player to equip a category they own power-ups in
                        // but have left empty.
                        HighlightsSelector[i].Show();
                    }
                    CategorySelector[i].SetInstant(ICON_IDS[i, 0]);
                    PUPIconSelector[i].gameObject.SetActive(false);
                }
                else
                {
                    if (HighlightsSelector[i] != null)
                    {
                        HighlightsSelector[i].Hide();
                    }
                    CategorySelector[i].SetInstant(ICON_IDS[i, 0]);
                    PUPIconSelector[i].gameObject.SetActive(false);
                }
            }

            if (hasActive)
            {
                CategoryGroup.SetActive(true);
            }
            else
            {
                ButtonGroup.SetActive(true);
            }
        }
    }
}
