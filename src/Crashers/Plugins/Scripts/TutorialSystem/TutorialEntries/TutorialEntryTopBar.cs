using Happy.UI;

namespace Crashers
{
    /// <summary>
    /// The top bar while a tutorial runs: taken from the player, given back, or only some of its buttons left usable.
    /// </summary>
    public partial class TutorialEntry
    {
        // The top bar's buttons that SetTopBarState sets, by their screen element ids, in the order of its arguments.
        private static readonly string[] TopBarButtonIds = { "Back_BTN", "CreditsShop_BTN", "GoldShop_BTN", "Health_BTN", "PUPShop_BTN" };

        public UI_Topbar ActiveTopbarUI
        {
            get { return UI_Topbar.current; }
        }

        [Fraction.FractionFunction]
        public void DisableTopBar()
        {
            if (UI_Topbar.current != null)
                UI_Topbar.current.DisableTopBar();
        }

        [Fraction.FractionFunction]
        public void EnableTopBar()
        {
            if (UI_Topbar.current != null)
                UI_Topbar.current.EnableTopBar();
        }

        /// <summary>
        /// Overrides which of the top bar's buttons can be used; ClearTopBarOverride makes them all usable again.
        /// </summary>
        [Fraction.FractionFunction]
        public void SetTopBarState(bool back, bool creditsShop, bool goldShop, bool health, bool powerupShop)
        {
            SetTopBarButtons(new[] { back, creditsShop, goldShop, health, powerupShop });
        }

        public static void ClearTopBarOverride()
        {
            SetTopBarButtons(new[] { true, true, true, true, true });
        }

        private static void SetTopBarButtons(bool[] interactable)
        {
            if (UI_Topbar.current == null)
                return;

            // The override takes precedence over a disabled bar: the bar takes touches, on these buttons only.
            UI_Topbar.current.EnableTopBar();
            foreach (UIScreenBase.UIElementObject element in UI_Topbar.current.ScreenElements)
            {
                int index = System.Array.IndexOf(TopBarButtonIds, element.Id);
                HappyButton button = index >= 0 && element.Element != null ? element.Element.GetComponent<HappyButton>() : null;
                if (button != null)
                    button.interactable = interactable[index];
            }
        }
    }
}
