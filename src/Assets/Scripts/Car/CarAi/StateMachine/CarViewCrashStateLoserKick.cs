/*
 * Drives the losing car's kick. On entry it fetches the chosen crash's values, mirrors the kick
 * directions for the enemy car, starts a burnt effect and hides the glass. It then hands the loser
 * kick list to the view's kick controller. Because the mirroring writes into the kick entries
 * themselves, Leave mirrors them again to put the values back.
 */
namespace Crashers
{
    using UnityEngine;

    public class CarViewCrashStateLoserKick : CarViewCrashStateBase
    {
        public ICrashDataProvider CrashDataProvider;
        /// <summary>
        /// This field and CarView hold the same model and view objects passed to the base
        /// constructor.
        /// </summary>
        public ICarModel CarModel;
        private CarView CarView;

        public CarViewCrashStateLoserKick(ICarModel carModel, CarView carView, ICrashDataProvider crashDataProvider) : base(carModel, carView)
        {
            this.CarModel = carModel;
            this.CarView = carView;
            this.CrashDataProvider = crashDataProvider;
        }

        public override CarCrashStateId Id
        {
            get
            {
                return CarCrashStateId.LoserKick;
            }
        }

        public override void Enter()
        {
            this.Kick();
            base.Enter();
        }

        private void Kick()
        {
            var crashValues = this.CrashDataProvider.GetCrashValuesOfChosenCrash();

            // Mirroring must happen before KickController.Kick so that the kick uses the enemy's
            // flipped directions.
            this.SwapGlobalForceDirectionForEnemy(crashValues);
            this.EnableEffectBurnt();
            this.DisableGlassObjects();

            this.View.KickController.Kick(crashValues.LoserKickList, this.View, this.CarModel);
            this.View.MarkCarAsKickedAfterSomeTime();
        }

        private void DisableGlassObjects()
        {
            foreach (var glass in this.CarView.GlasObjects)
            {
                glass.SetActive(false);
            }
        }

        private void EnableEffectBurnt()
        {
            var burnt = new EffectCarBurnt();
            burnt.DurationEffectFadeIn = .333f;

            float crossedMainOffsetCarLength = CrashDataProvider.DynamicCrashValues.CrashIntensity * 0f;
            burnt.BurntStrength = crossedMainOffsetCarLength;
            burnt.Enable(this.CarView, false);
        }

        private void SwapGlobalForceDirectionForEnemy(BalanceCrashValues crashValues)
        {
            // Only the enemy car is mirrored. Negating X and Z twice returns each value to its
            // start: GlobalKickX 5 becomes -5 on Enter and 5 again on Leave.
            if (this.CarModel.Role == CarProvider.CarRole.Enemy)
            {
                foreach(var value in crashValues.LoserKickList)
                {
                    value.GlobalKickX = -value.GlobalKickX;
                    value.GlobalKickZ = -value.GlobalKickZ;
                }
            }
        }

        public override void Leave()
        {
            this.ResetKickValues();
            base.Leave();
        }

        private void ResetKickValues()
        {
            // This restores the originals only if the provider returns the same kick objects that
            // Enter changed.
            var crashValues = this.CrashDataProvider.GetCrashValuesOfChosenCrash();
            this.SwapGlobalForceDirectionForEnemy(crashValues);
        }
    }
}
