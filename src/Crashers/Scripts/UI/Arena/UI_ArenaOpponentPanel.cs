/*
 * Shows one arena opponent: the car icon and name, the opponent name and picture, the reward or a
 * PUP bank button, and a difficulty line built from localized text. UpdateUI fills everything and
 * then calls UpdateDifficulty, which shows only the control whose index equals the difficulty's
 * enum value. With a Facebook user, the picture is loaded into OpponentImage's current sprite and
 * the Facebook first name replaces the given username. Without one, the AnonymousImage sprite is
 * shown. OnEnable loads the picture for a stored Facebook user whose load flag is still false.
 */
using Happy.UI;
using Zenject;
using Happy.Facebook;
using UnityEngine;
using Happy.Localization;
using System.Text;
using Crashers;
using Feedback = Happy.Feedback_.Feedback;

public class UI_ArenaOpponentPanel : MonoBehaviour {

    [Inject] FacebookService FacebookService;

    [SerializeField] HappySpriteSelector RaceCarImage;
    [SerializeField] LocalizedText RaceOpponentCarText;
    [SerializeField] HappyText OpponentNameText;
    [SerializeField] GameObject[] RaceDifficultyControls;
    [SerializeField] HappyText CreditsRewardText;
    [SerializeField] GameObject CreditRewardControls;

    [SerializeField] HappyImage OpponentImage;
    [SerializeField] Sprite AnonymousImage;
    [SerializeField] GameObject PUPBankButton;

    [SerializeField] GameObject SelectionHighlight;

    FacebookUser opponentFacebookUser;
    bool loadedFacebookProfile = false;

    [Inject] ILocalizationService LocalisationService;

    public void UpdateUI(FacebookUser facebookUser, string avatarId, string username, OpponentDifficulty difficulty, string difficultyTag, int reward, string carName,
                        float impactForce, MonoBehaviour context) {
        RaceCarImage.IconId = avatarId;
        OpponentNameText.text = username;
        RaceOpponentCarText.TextID = carName;

        // Read before the branch: both log lines print its name, and in the Facebook branch it is
        // the sprite passed to the picture loader.
        Sprite currentSprite = OpponentImage.sprite;

        //Only enable facebook images if enabled. Otherwise show default arena avatar for opponent.
        this.opponentFacebookUser = facebookUser;
        if(facebookUser != null) {

            Feedback.Log("AOP", "AOP Facebook User {0} {1}", facebookUser.FirstName, currentSprite.name);

            // Passes the caller's context as the third argument, whereas OnEnable passes this
            // panel.
            FacebookService.LoadProfilePicToSprite(facebookUser, currentSprite, context);
            loadedFacebookProfile = true;
            OpponentNameText.text = facebookUser.FirstName;
            OpponentImage.gameObject.SetActive(true);
        } else {

            Feedback.Log("AOP", "AOP no Facebook User {0} {1}", username, currentSprite.name);

            OpponentImage.gameObject.SetActive(true);
            OpponentImage.sprite = AnonymousImage;
        }

        // A negative reward hides the credit controls and shows the PUP bank button instead; zero
        // still shows credits as "0".
        if(reward >= 0) {
            CreditsRewardText.text = reward.ToString();
            CreditRewardControls.SetActive(true);
            PUPBankButton.SetActive(false);
        } else {
            PUPBankButton.SetActive(true);
            CreditRewardControls.SetActive(false);
        }

        UpdateDifficulty(difficulty, difficultyTag, impactForce);
    }

    /// <summary>
    /// Rebuilds the text of the selected control on every call. Example: with an enum value of 1
    /// and three controls, controls 0 and 2 are deactivated. Control 1 is activated with text such
    /// as the localized short impact-force label, ":", 12.5, four spaces and the localized tag. The
    /// float is appended with StringBuilder's default formatting, which follows the current
    /// culture.
    /// </summary>
    public void UpdateDifficulty(OpponentDifficulty difficulty, string difficultyTag, float impactForce) {
        // Only show UI for appropriate difficulty level
        for(int i = 0; i < RaceDifficultyControls.Length; i++) {
            // An enum value outside the array's range leaves every control inactive.
            if(i == (int)difficulty) {
                StringBuilder builder = new StringBuilder();
                builder.Append(LocalisationService.GetLocalizedText("UI_VERSUS_IMPACTFORCE_SHORT"));
                builder.Append(":");
                builder.Append(impactForce);

                // An empty tag adds neither the four-space gap nor any localized text;
                // difficultyTag must not be null.
                if(difficultyTag.Length > 0) {
                    builder.Append("    ");
                    builder.Append(LocalisationService.GetLocalizedText(difficultyTag));
                }
                // A control without a HappyText keeps its old text but is still activated.
                var txt = RaceDifficultyControls[i].GetComponent<HappyText>();
                if(txt != null) {
                    txt.text = builder.ToString();
                }
                RaceDifficultyControls[i].gameObject.SetActive(true);
            } else {
                RaceDifficultyControls[i].gameObject.SetActive(false);
            }
        }
    }

    private void OnEnable() {

        //When elmenet gets active again, reload profile picture if not loaded yet.
        //Nasty workaround because of Unity bug which unloads textures which are not rendered in a personal cameras viewport anymore.
        if(!loadedFacebookProfile && opponentFacebookUser != null) {
            Feedback.Log("UI_ArenaListElement", "enable");
            FacebookService.LoadProfilePicToSprite(opponentFacebookUser, OpponentImage.sprite, this);
            loadedFacebookProfile = true;
        }
    }

    public void Select(bool select) {
        SelectionHighlight.SetActive(select);
    }
}
