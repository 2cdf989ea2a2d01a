/*
 * Fills one arena list row with an opponent's avatar, name, difficulty text id and reward, either
 * from plain values or from a Facebook user. For a Facebook user, the profile picture is loaded
 * into the row's current avatar sprite only while the row is active. Otherwise the user is stored
 * with loadedFacebookProfile left false, and OnEnable performs the load when the row is shown
 * again.
 */
using Happy.UI;
using Zenject;
using Happy.Facebook;
using UnityEngine;
using Happy.Localization;
using Feedback = Happy.Feedback_.Feedback;

namespace Crashers {
    public class UI_ArenaListElement : MonoBehaviour {
        [SerializeField] HappySpriteSelector Avatar;
        [SerializeField] HappyText Username;
        [SerializeField] LocalizedText Difficulty;
        [SerializeField] HappyText Reward;
        [SerializeField] LocalizedText TxtRaceButton;

        [Inject] FacebookService FacebookService;

        FacebookUser opponentFacebookUser;
        bool loadedFacebookProfile = false;

        /// <summary>
        /// Plain overload: sets the avatar by icon id and leaves opponentFacebookUser as it was, so
        /// a Facebook user from an earlier call can still be loaded by OnEnable.
        /// </summary>
        public void UpdateUI(string avatarId, string username, string difficulty, int reward) {
            this.Avatar.IconId = avatarId;
            this.Username.text = username;
            this.Difficulty.TextID = difficulty;
            this.Reward.text = reward.ToString();
        }

        public void UpdateUI(FacebookUser facebookUser, string difficulty, int reward) {

            Sprite currentSprite = Avatar.Image.sprite;

            opponentFacebookUser = facebookUser;
            // Reset before the active check, so a new user replacing an already loaded one is not
            // treated as loaded; on an inactive row the flag stays false for OnEnable.
            loadedFacebookProfile = false;
            if(gameObject.activeSelf) {
                FacebookService.LoadProfilePicToSprite(facebookUser, currentSprite, this);
                loadedFacebookProfile = true;
            }            

            this.Username.text = facebookUser.FirstName;
            this.Difficulty.TextID = difficulty;
            this.Reward.text = reward.ToString();
        }

        private void OnEnable() {

            //When elmenet gets active again, reload profile picture if not loaded yet.
            //Nasty workaround because of Unity bug which unloads textures which are not rendered in a personal cameras viewport anymore.
            if(!loadedFacebookProfile && opponentFacebookUser != null) {
                Feedback.Log("UI_ArenaListElement", "enable");

                FacebookService.LoadProfilePicToSprite(opponentFacebookUser, Avatar.Image.sprite, this);
                loadedFacebookProfile = true;
            }
        }
    }
}
