namespace Crashers
{
    using UnityEngine;

    /// <summary>
    /// Before the crash itself: the car's view still follows its model, as in the race.
    /// </summary>
    public class CarViewCrashStatePreCrash : CarViewCrashStateBase
    {
        public CarViewCrashStatePreCrash(ICarModel carModel, CarView carView) : base(carModel, carView)
        {
        }

        public override CarCrashStateId Id
        {
            get
            {
                return CarCrashStateId.PreCrash;
            }
        }

        public override void Update()
        {
            this.View.transform.root.position = this.Model.Position;
            base.Update();
        }
    }
}
