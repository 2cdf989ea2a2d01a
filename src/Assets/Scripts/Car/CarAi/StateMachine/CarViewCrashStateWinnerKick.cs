/*
 * Drives the winning car's kick. On entry, for the enemy car, it negates the X and Z kick
 * directions in the chosen crash's winner list. It then passes that list to the view's kick
 * controller, hides the glass objects and logs.
 */
namespace Crashers
{
    using UnityEngine;

    public class CarViewCrashStateWinnerKick : CarViewCrashStateBase
    {
        public ICrashDataProvider CrashDataProvider;
        public ICarModel CarModel;

        public CarViewCrashStateWinnerKick(ICarModel carModel, CarView carView, ICrashDataProvider crashProv) : base(carModel, carView)
        {
            this.CrashDataProvider = crashProv;
            this.CarModel = carModel;
        }

        public override CarCrashStateId Id
        {
            get
            {
                return CarCrashStateId.WinnerKick;
            }
        }

        public override void Enter()
        {
            this.Kick();
            this.DisableGlassObjects();
            base.Enter();
        }

        private void DisableGlassObjects()
        {
            foreach (var glass in this.View.GlasObjects)
            {
                glass.SetActive(false);
            }
        }

        private void Kick()
        {
            var crashValues = this.CrashDataProvider.GetCrashValuesOfChosenCrash();

            // The negation happens in place on the kick entries, so Leave negates them again. An
            // entry with GlobalKickZ -3 is kicked with 3 and reads -3 once more after Leave.
            if (this.CarModel.Role == CarProvider.CarRole.Enemy)
            {
                foreach (var value in crashValues.WinnerKickList)
                {
                    value.GlobalKickX = -value.GlobalKickX;
                    value.GlobalKickZ = -value.GlobalKickZ;
                }
            }

            this.View.KickController.Kick(crashValues.WinnerKickList, this.View, this.CarModel);
        }

        public override void Leave()
        {
            // This uses the same role test as Kick, so a car that was not mirrored on entry is not
            // mirrored on leaving either.
            if (this.CarModel.Role == CarProvider.CarRole.Enemy)
            {
                foreach (var value in this.CrashDataProvider.GetCrashValuesOfChosenCrash().WinnerKickList)
                {
                    value.GlobalKickX = -value.GlobalKickX;
                    value.GlobalKickZ = -value.GlobalKickZ;
                }
            }
            base.Leave();
        }
    }
}
