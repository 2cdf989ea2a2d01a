/*
 * Gives the tutorial access to the hideout overview screen and the car presentation. After
 * injection it raises the loaded event. Initialise finds the UI_Hideout_Overview on the parent
 * state's active UI and passes it to the ready event. The Fraction-marked functions hand car show,
 * drive-out and current-car display to the injected CarPresentationView. One of them publishes a
 * switch to the car dealer state, waits for it to succeed and then preselects a weight class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Crashers.GameStates.Menu;
using UnityEngine;

namespace Crashers
{
    public class HideoutStateEntry : TutorialStateEntry
    {
        // Zenject Variables
        [Zenject.Inject]
        private CarPresentationView CarPresentationView;
        [Zenject.Inject]
        private IGameStateMachine<HideoutStateId> GSM;
        [Fraction.FractionEvent(Category = "Crashers/Load_API/Hideout")]
        public event Action<UI_Hideout_Overview> OnHideoutTutorialIsReady = (overviewScreen) => { };

        [Fraction.FractionEvent(Category = "Crashers/Load_API/Hideout")]
        public event Action OnHideoutTutorialIsLoaded = () => { };

        public UI_Hideout_Overview OverviewScreen { get; private set; }

        [Zenject.PostInject]
        public void PostInject()
        {
            OnHideoutTutorialIsLoaded();
        }

        [Fraction.FractionFunction]
        public override void Initialise(string loaderId)
        {
            base.Initialise(loaderId);

            var screen = UISystem.GetActiveUIForState(ParentStateLoaderID);
            OverviewScreen = screen.GetComponent<UI_Hideout_Overview>();

            OnHideoutTutorialIsReady(OverviewScreen);
        }

        public override void UnloadTutorialEntry()
        {
            // The level claim is checked only while the hideout state machine is not in a
            // transition. During a transition the overview screen is left untouched.
            if (!GSM.IsInTransition)
            {
                OverviewScreen.CheckLevelClaim();
            }

            base.UnloadTutorialEntry();
        }

        [Fraction.FractionFunction(Category = "Crasher/UI_API/Hideout")]
        public void DisableCarShow()
        {
            CarPresentationView.DisableCarShow();
        }

        [Fraction.FractionFunction(Category = "Crasher/UI_API/Hideout")]
        public IEnumerator DriveCarOut()
        {
            // Yields the wait from WaitInCoroutine, so a calling coroutine resumes only after the
            // drive-out's wait ends.
            yield return CarPresentationView.DriveCarOut().WaitInCoroutine();
        }

        [Fraction.FractionFunction(Category = "Crasher/UI_API/Hideout")]
        public void EnableCarShow()
        {
            CarPresentationView.EnableCarShow();
        }

        [Fraction.FractionFunction(Category = "Crasher/UI_API/Hideout")]
        public void ShowCurrentCar()
        {
            // Enables the car show before showing the user's current car, which undoes an earlier
            // DisableCarShow.
            EnableCarShow();
            CarPresentationView.ShowCar(m_userAccountData.CurrentCar);
        }


        [Fraction.FractionFunction(Category = "Crasher/UI_API/Hideout")]
        public IEnumerator GotoCarDealerAtWeightClass(WeightClass weightclass)
        {
            var msg = new GotoGSMState<HideoutStateId>(this, HideoutStateId.CarDealer);
            m_messengerHub.Publish(msg);

            // The preselect message goes out only after the state change reports success, so it
            // always follows the switch to the car dealer state.
            yield return msg.WaitForSuccess();

            m_messengerHub.Publish(new PreSelectCarDealerMessage(this, weightclass));
        }
    }
}
