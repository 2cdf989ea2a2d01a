/*
 * Final crash state: on entry it announces over the messenger hub that the crash has finished for
 * this car's role, then logs through the base class.
 */
namespace Crashers
{
    using Happy.Messages;

    public class CarViewCrashStateEnd : CarViewCrashStateBase
    {
        private IHappyMessengerHub MessengerHub;
        public override CarCrashStateId Id
        {
            get
            {
                return CarCrashStateId.End;
            }
        }

        public CarViewCrashStateEnd(ICarModel carModel, CarView carView, IHappyMessengerHub messengerHub) : base (carModel, carView)
        {
            this.MessengerHub = messengerHub;
        }

        public override void Enter()
        {
            // The message carries this state object as its sender.
            this.MessengerHub.Publish(new CrashFinishedMsg(this, this.Model.Role));
            base.Enter();
        }
    }
}
