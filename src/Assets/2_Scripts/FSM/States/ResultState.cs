/*
 * Exposes the result screen to tutorial scripts. OnResultTutorialIsLoaded is raised during
 * injection. In Initialise the result UI of the parent state is looked up at once, with no
 * waiting, and handed to OnResultTutorialIsReady. The tree ends when any of five other states
 * becomes ready. Loss messaging is checked against the injected user account.
 */
using System;
using Crashers.GameStates;
using Fraction;
using Happy.Messages;
using UnityEngine;
using Zenject;

namespace Crashers
{
    public class ResultStateEntry : TutorialStateEntry
    {
        [Inject]
        UserAccount UserAccount;

        [FractionEvent]
        public event Action<UI_Result> OnResultTutorialIsReady = (overviewScreen) => { };

        [FractionEvent]
        public event Action OnResultTutorialIsLoaded = () => { };

        public UI_Result ResultScreen { get; private set; }

        [PostInject]
        public void PostInject()
        {
            // this runs during injection, so subscribers hear it before Initialise and before the
            // screen is available.
            OnResultTutorialIsLoaded();
            // a result's tree still loaded when the result is left (the race again, the menus after it) ends there
            OnRaceStateIsReady += loaderId => TreeFinished();
            OnZoneMapOverviewStateIsReady += loaderId => TreeFinished();
            OnHideoutStateIsReady += loaderId => TreeFinished();
            OnUpgradeStateIsReady += loaderId => TreeFinished();
            OnArenaStateIsReady += loaderId => TreeFinished();
        }

        [FractionFunction]
        public override void Initialise(string loaderId)
        {
            base.Initialise(loaderId);

            // unlike the race and shop entries this does not wait, so the parent state's UI must
            // already be active when Initialise runs.
            var screen = UISystem.GetActiveUIForState(ParentStateLoaderID);
            ResultScreen = screen.GetComponent<UI_Result>();
            OnResultTutorialIsReady(ResultScreen);
        }

        [FractionFunction]
        public bool IsLossMessagingState(LossMessagingState state)
        {
            // a plain equality test against the account's current loss messaging state.
            return UserAccount.LossMessagingState == state;
        }

        public override void UnloadTutorialEntry()
        {
            base.UnloadTutorialEntry();
        }


    }
}
