/*
 * Shows the user's active sponsor. Init sets the icon, title, bonus text and timer visibility
 * once, or hides the whole display when there is no sponsor. Update then rewrites the
 * remaining-time text every frame while the timer is enabled. TimerVisible starts false, so no
 * countdown is written until Init enables it.
 */
using Crashers;
using Happy;
using Happy.Localization;
using Happy.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class UI_SponsorDisplay : MonoBehaviour
{
    [Inject] private UserAccount UserAccount;
    [Inject] public ILocalizationService LocalizationService;
    [Inject] public ILocaTagStorage LocaTagStorage;

    public GameObject SponsorDisplay;
    public HappySpriteSelectorBase SponsorImage;
    public Text Sponsor;
    public Text SponsorBonus;
    public GameObject Timer;
    public Text TimerText;

    private bool TimerVisible;

    public void Init(bool pShowTimer)
    {
        TimerVisible = pShowTimer;
        // The timer object's visibility follows the flag even when no sponsor exists.
        Timer.SetActive(TimerVisible);

        SponsorInfo activeSponsor = UserAccount.ActiveSponsor;

        if (activeSponsor == null)
        {
            SponsorDisplay.SetActive(false);
            return;
        }

        SponsorDisplay.SetActive(true);
        // The sponsor's icon id gets an "_Active" suffix to pick the active variant.
        SponsorImage.IconId = activeSponsor.IconId + "_Active";
        Sponsor.text = LocalizationService.GetLocalizedText(activeSponsor.LocalizedTitleId);

        // Only the first effect is shown; a multiplier of 0.25 sets the tag to "25" before the
        // bonus text is fetched.
        if (activeSponsor.Effects.Count > 0)
        {
            LocaTagStorage.SetLocaTag("UI_SPONSOR_BONUS_VALUE", (activeSponsor.Effects[0].CurrencyBoostMultiplier * 100).ToString());
            SponsorBonus.text = LocalizationService.GetLocalizedText("UI_SPONSOR_BONUS");
        }
    }

    public void Update()
    {
        SponsorInfo activeSponsor = UserAccount.ActiveSponsor;

        if (activeSponsor == null)
        {
            // With no sponsor the timer text keeps whatever it last showed.
            return;
        }

        if (TimerVisible)
        {
            // The charge value is read as hours with a fraction; for example, 2.755 gives 2 hours,
            // 0.755×60 = 45.3 → 45 minutes, and 0.3×60 = 18 seconds.
            float totalTimeRemaining = UserAccount.GetItemCharges(activeSponsor);

            int hours = Mathf.FloorToInt(totalTimeRemaining);
            int minutes = Mathf.FloorToInt((totalTimeRemaining % 1) * 60);
            int seconds = Mathf.FloorToInt(((totalTimeRemaining % 1) * 60) % 1 * 60);

            string time = LocalizationService.GetLocalizedText("UI_SPONSOR_TIME_REMAINING");
            // The localized template supplies the layout; hours are unpadded, while minutes and
            // seconds are padded to two digits.
            time = time.Replace("[HOURS]", hours.ToString());
            time = time.Replace("[MINUTES]", minutes.ToString("D2"));
            time = time.Replace("[SECONDS]", seconds.ToString("D2"));

            TimerText.text = time;
        }
    }
}
