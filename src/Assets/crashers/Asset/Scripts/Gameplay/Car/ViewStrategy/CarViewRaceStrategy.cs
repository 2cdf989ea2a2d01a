/*
 * Presents a car during a race. Activate turns off the CarPorn animator, subscribes to power-up
 * events, starts the engine sound for the player and activates the views of unlocked power-ups.
 * Update copies the model position onto the view's root every frame. Deactivate deactivates and
 * clears every unlocked power-up view, stops the boost for non-AI cars, unsubscribes, and then
 * drops the model reference.
 */
using Crashers.PowerUps;
using UnityEngine;
using Happy.Timing;
using Zenject;
using Happy.EffectSystem;

namespace Crashers
{
    public class CarViewRaceStrategy : ICarViewStrategy
    {
        /// <summary>
        /// Zenject fills this field by injection after construction.
        /// </summary>
        [Inject]
        private IEffectProvider EffectProvider;

        private ICarModel_Writeable CarModel;
        private CarView View;

        public CarViewRaceStrategy(ICarModel_Writeable carModel, CarView view)
        {
            CarModel = carModel;
            View = view;
        }

        public CarStrategyId Id { get { return CarStrategyId.Race; } }

        public void Activate()
        {
            // we need to disable the animator
            View.CarPornAnimator.enabled = false;

            // The handlers attached here are detached in Deactivate, before the model reference is
            // cleared.
            CarModel.OnPowerupActivated += AddPowerupView;
            CarModel.OnPowerupDeActivated += DeActivateView;

            if (CarModel.Role == CarProvider.CarRole.Player)
            {
                View.StartDriveEngineSound();
            }

            CreatePowerupViews();
        }

        private void DeActivateView(IPowerUp powerup)
        {
            
        }

        private void AddPowerupView(IPowerUp powerup)
        {
            
        }

        private void CreatePowerupViews()
        {
            foreach (IPowerupView powerUpView in CarModel.UnlockedPowerUpPerId.Values)
            {
                // Views flagged as ped or shift power-ups are skipped here.
                if (!powerUpView.PedPowerUp && !powerUpView.ShiftPowerUp)
                {
                    powerUpView.Activate(View, false);
                }
            }
        }

        private void CleanupPowerupViews()
        {
            foreach (IPowerupView powerUpView in CarModel.UnlockedPowerUpPerId.Values)
            {
                powerUpView.Deactivate(View);
            }
            // Every view is deactivated first, including those skipped at activation, and then the
            // model's map is emptied, so a later Activate finds no views to activate.
            CarModel.UnlockedPowerUpPerId.Clear();
        }

        public void Update(float deltaTime)
        {

            View.transform.root.position = CarModel.Position;

        }

        public void Deactivate()
        {
            CleanupPowerupViews();

            if (!CarModel.AIEnabled)
            {
                View.StopBoost();
            }

            CarModel.OnPowerupActivated -= AddPowerupView;
            CarModel.OnPowerupDeActivated -= DeActivateView;
            CarModel = null;

        }

        public void OnCollisionEnter(Collision collision)
        {
            
        }

        public void OnTriggerEnter(Collider collider)
        {
            
        }
    }
}
