/*
 * Developer cheat panel tab. Show copies the current IDevSettings values into the toggles and then
 * wires each toggle to write its setting back. Most of the public methods publish cheat messages
 * on the messenger hub for other systems to handle. A few act directly: currency is changed on the
 * account before a reset message is sent, the daily quest cheats wait for a server reply through
 * GameSparksUtil, and others load a scene, play audio, show an ad or fail on purpose.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Crashers.GameStates.Menu;
using Foundation;

using Happy.Localization;
using Happy.Messages;

using Crashers;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Zenject;
using System.Linq;

namespace Crashers.UI
{
    public class UI_Dev_Settings : MonoBehaviour, IUITab
    {
        [SerializeField] private ToggleGroup Group_ChkRaceMode;
        [SerializeField] private Toggle[] Chk_RaceMode;
        [SerializeField] private Toggle Chk_SteeringGas;
        [SerializeField] private Toggle Chk_AutoReturnToCenter;
        [SerializeField] private Toggle Chk_ActionMoments;
        [SerializeField] private Toggle Chk_ActionMomentsVisible;
        [SerializeField] private Toggle Chk_Pedestrians;
        [SerializeField] private Toggle Chk_ShowSpeed;
        [SerializeField] private Toggle Chk_ShowPowerUpPanel;
        [SerializeField] private Toggle Chk_FpsCounter;
        [SerializeField] private Toggle Chk_UseLongerTrack;
        [SerializeField] private Toggle Chk_SwipeGestures;
        [SerializeField] private InputField XPAmount_Input;

        [Inject] private IDevSettings DevSettings;
        [Inject] private IHappyMessengerHub MessengerHub;
        [Inject] private UserAccount UserAccount;
        [Inject] private IUnlockSystem<UnlockId> UnlockSystem;
        [Inject] private GameSparksUtil GameSparksUtil;
        [Inject] private IBalanceDataProvider BalanceDataProvider;

        public UI_Dev ui_dev;
        public PlaySimpleAudioSource TestAudio;

        /// <summary>
        /// LoadSettings runs before AttachEvents because assigning isOn fires onValueChanged. In
        /// the reverse order, every loaded value would be written straight back through the
        /// listeners.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
            LoadSettings();
            AttachEvents();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            DetachEvents();
        }

        private void AttachEvents()
        {
            Chk_SteeringGas.onValueChanged.AddListener(isOn => { DevSettings.GasPedalEnabled = isOn; });
            Chk_AutoReturnToCenter.onValueChanged.AddListener(isOn => { DevSettings.ReturnToCenter = isOn; });
            Chk_ActionMoments.onValueChanged.AddListener(isOn => { DevSettings.ActionMomentsEnabled = isOn; });
            Chk_ActionMomentsVisible.onValueChanged.AddListener(isOn => { DevSettings.ActionMomentsVisible = isOn; });
            Chk_Pedestrians.onValueChanged.AddListener(isOn => { DevSettings.PedestriansEnabled = isOn; });
            Chk_ShowSpeed.onValueChanged.AddListener(isOn => { DevSettings.ShowSpeed = isOn; });
            Chk_ShowPowerUpPanel.onValueChanged.AddListener(isOn => { DevSettings.ShowPowerUpPanel = isOn; });
            Chk_FpsCounter.onValueChanged.AddListener(isOn => { DevSettings.ShowFpsCounter = isOn; });
            // This toggle maps to a track asset id rather than a bool: off selects TestTrack and
            // on selects RaceTrack_Lanes.
            Chk_UseLongerTrack.onValueChanged.AddListener(
                isOn => { DevSettings.TrackAssetId = isOn == false ? "TestTrack" : "RaceTrack_Lanes"; });
            Chk_SwipeGestures.onValueChanged.AddListener(isOn => { DevSettings.SwipeGestures = isOn; });
        }

        private void DetachEvents()
        {
            foreach (Toggle tog in Chk_RaceMode)
                tog.onValueChanged.RemoveAllListeners();
        }

        private void LoadSettings()
        {
            Chk_SteeringGas.isOn = DevSettings.GasPedalEnabled;
            Chk_AutoReturnToCenter.isOn = DevSettings.ReturnToCenter;
            Chk_ActionMoments.isOn = DevSettings.ActionMomentsEnabled;
            Chk_ActionMomentsVisible.isOn = DevSettings.ActionMomentsVisible;
            Chk_Pedestrians.isOn = DevSettings.PedestriansEnabled;
            Chk_ShowSpeed.isOn = DevSettings.ShowSpeed;
            Chk_ShowPowerUpPanel.isOn = DevSettings.ShowPowerUpPanel;
            Chk_FpsCounter.isOn = DevSettings.ShowFpsCounter;
            // Any track id other than RaceTrack_Lanes shows the toggle as off, including TestTrack
            // or an id set elsewhere.
            Chk_UseLongerTrack.isOn = DevSettings.TrackAssetId == "RaceTrack_Lanes";
            Chk_SwipeGestures.isOn = DevSettings.SwipeGestures;
        }

        /// <summary>
        /// Sends only the sender; the calls below also pass the account and, for the daily bonus
        /// cheats, an override.
        /// </summary>
        public void ResetAccount()
        {
            MessengerHub.Publish(new ResetDummyUserMsg(this));
        }

        /// <summary>
        /// Keeps the current tier and day and passes the keyword yesterday.
        /// SetLastDailyBonusLostStreak is the same except that it passes lostStreak.
        /// </summary>
        public void SetLastDailyBonusClaimDateToYesterday()
        {
            MessengerHub.Publish(new ResetDummyUserMsg(this, UserAccount,
                new ResetDummyUserMsg.DailyBonusOverride(UserAccount.DailyBonusData.Tier,
                    UserAccount.DailyBonusData.Day,
                    "yesterday")));
        }

        public void SetLastDailyBonusLostStreak()
        {
            MessengerHub.Publish(new ResetDummyUserMsg(this, UserAccount,
                new ResetDummyUserMsg.DailyBonusOverride(UserAccount.DailyBonusData.Tier,
                    UserAccount.DailyBonusData.Day,
                    "lostStreak")));
        }

        /// <summary>
        /// The amount is added to the local account first, and then the whole account is published
        /// in a ResetDummyUserMsg. AddHardCurrency does the same for hard currency.
        /// </summary>
        public void AddSoftCurrency(int count)
        {
            UserAccount.Currency.SoftCurrency += count;
            MessengerHub.Publish(new ResetDummyUserMsg(this, UserAccount));
        }

        public void AddHardCurrency(int count)
        {
            UserAccount.Currency.HardCurrency += count;
            MessengerHub.Publish(new ResetDummyUserMsg(this, UserAccount));
        }

        /// <summary>
        /// Grants 500000 soft and 5000 hard currency through a cheat message with the Add
        /// operation; the account is not edited here.
        /// </summary>
        public void AddCurrency()
        {
            const int SC = 500000;
            const int HC = 5000;
            var resources = new Currency(SC, HC);
            MessengerHub.Publish(new CheatCurrencyMsg(this, resources, "Add"));
        }

        /// <summary>
        /// Publishes zero amounts together with the RemoveAll operation.
        /// </summary>
        public void RemoveCurrency()
        {
            const int SC = 0;
            const int HC = 0;
            var resources = new Currency(SC, HC);
            MessengerHub.Publish(new CheatCurrencyMsg(this, resources, "RemoveAll"));
        }

        /// <summary>
        /// Builds one entry per available power-up, each with the same amount. Dictionary.Add
        /// throws ArgumentException if two power-ups share an Id. An empty power-up list publishes
        /// an empty dictionary.
        /// </summary>
        public void AddPowerups(int addedPowerups)
        {
            var updates = new Dictionary<string, int>();

            foreach (var powerUpInfo in UserAccount.AvailablePowerUps)
            {
                updates.Add(powerUpInfo.Id, addedPowerups);
            }

            MessengerHub.Publish(new CheatPowerupMsg(this, updates));
        }

        public void GotoCrashLooper()
        {
        }

        public void SkipTutorial()
        {
            MessengerHub.Publish(new SkipTutorialMessage(this));
        }

        public void CheatXP()
        {
            // Text that is not an integer throws FormatException, and a number outside the int
            // range throws OverflowException; in both cases no message is sent.
            int giveXp = Convert.ToInt32(XPAmount_Input.text);

            MessengerHub.Publish(new CheatXPMsg(this, giveXp));
        }

        /// <summary>
        /// Runs a routine that publishes the cheat and waits for the reply. On success it publishes
        /// GetDailyQuestsMsg to request the daily quests again, and a failure reply is ignored.
        /// </summary>
        public void CheatResetSpecificDailyQuest(int dailyQuestIndex)
        {
            CheatResetSpecificDailyQuestMsg cheatResetSpecificDailyQuestMsg = new CheatResetSpecificDailyQuestMsg(this, dailyQuestIndex);
            TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse(cheatResetSpecificDailyQuestMsg,
                new Action<CheatResetSpecificDailyQuestMsg.Success>(response => MessengerHub.Publish(new GetDailyQuestsMsg(this))),
                new Action<CheatResetSpecificDailyQuestMsg.Failure>(response => { })), string.Empty);
        }

        /// <summary>
        /// Same flow as the reset cheat, but with the complete-quest message.
        /// </summary>
        public void CheatCompleteDailyQuest(int dailyQuestIndex)
        {
            CheatCompleteDailyQuestMsg cheatCompleteDailyQuestMsg = new CheatCompleteDailyQuestMsg(this, dailyQuestIndex);
            TaskManager.StartRoutine(GameSparksUtil.Co_PublishMessageAndAwaitResponse(
                cheatCompleteDailyQuestMsg, 
                new Action<CheatCompleteDailyQuestMsg.Success>(response => MessengerHub.Publish(new GetDailyQuestsMsg(this))), 
                new Action<CheatCompleteDailyQuestMsg.Failure>(response => { })), string.Empty);
        }

        public void CheatSpecialEvent()
        {
            MessengerHub.Publish(new CheatSpecialEventMsg(this));
        }

        public void SetCarHealth(int setHealth)
        {
            MessengerHub.Publish(new CheatSetCarHealthMsg(this, UserAccount.CurrentCar.CarId));
        }

        public void PlayTestSound()
        {
            TestAudio.Play();
        }

        public void ToggleTimedOffersPlatform()
        {
            MessengerHub.Publish(new CheatToggleTimedOfferPlatformMsg(this));
        }

        public void ThrowException()
        {
            throw new Exception("This is a nasty exception made from the cheat panel");
        }

        /// <summary>
        /// i++ passes the value from before the increment, so every call repeats the same argument.
        /// With no exit, the recursion goes on until the stack overflows.
        /// </summary>
        public int ForceCrash(int i)
        {
            return ForceCrash(i++);
        }

        /// <summary>
        /// Loaded additively, so the current scene stays loaded next to the loading screens; the
        /// dev UI is closed afterwards.
        /// </summary>
        public void LoadLoadingScreenScene()
        {
            SceneManager.LoadScene("LoadingScreens", LoadSceneMode.Additive);
            ui_dev.CloseDevUI();
        }

        [Inject] private FyberHandler Fyber;

        /// <summary>
        /// Asks Fyber for an ad first; a coroutine then waits until that request is no longer
        /// pending before it shows the video.
        /// </summary>
        public void PlayFyberAdVideo()
        {
            Fyber.RequestVideoAdvert();
            Task showVideo = Task.StartCoroutineAsTask(WaitForFyberAndShowVideo(), string.Empty);
            showVideo.Start();
        }

        public void ShowFiberTestSuite()
        {
            FyberPlugin.PluginBridge.bridge.ShowTestSuite();
        }

        /// <summary>
        /// Checks again once per frame while Fyber.Requesting is true.
        /// </summary>
        private IEnumerator WaitForFyberAndShowVideo()
        {
            while (Fyber.Requesting) yield return null;
            Fyber.ShowVideo();
        }

        /// <summary>
        /// When no Automation instance exists it returns early, and the dev UI stays open.
        /// </summary>
        public void ShowAutomationLog()
        {
            if (!Automation.Instance) return;
            Automation.Instance.ToggleUI(Automation_UI.VisibleStates.Log);
            ui_dev.CloseDevUI();
        }
    }
}
