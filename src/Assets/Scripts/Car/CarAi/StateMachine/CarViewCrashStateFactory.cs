/*
 * Builds crash states on demand for one car. Each Create call returns a new state for the
 * requested id, wired with the model and view given at construction. The two kick states also get
 * the crash data provider, and the end state gets the messenger hub. Nothing is cached, so asking
 * twice for the same id yields two separate instances.
 */
namespace Crashers
{
    using Happy.Feedback_;
    using Happy.Messages;
    using Happy.SimpleStateMachine;
    using System;

    public class CarViewCrashStateFactory : ISimpleStateFactory<CarCrashStateId>
    {
        private ICarModel Model;
        private CarView View;
        private ICrashDataProvider CrashDataProvider;
        private IHappyMessengerHub MessengerHub;

        private readonly string LOG_TAG = "CarViewCrashStateFactory";

        public CarViewCrashStateFactory(ICarModel carModel, CarView carView, ICrashDataProvider crashDataProvider, IHappyMessengerHub messengerHub)
        {
            this.Model = carModel;
            this.View = carView;
            this.CrashDataProvider = crashDataProvider;
            this.MessengerHub = messengerHub;
        }

        /// <summary>
        /// For example, Create(CarCrashStateId.LoserKick) returns a fresh
        /// CarViewCrashStateLoserKick holding this factory's model, view and crash data provider.
        /// </summary>
        public ISimpleState<CarCrashStateId> Create(CarCrashStateId stateId)
        {
            switch (stateId)
            {
                case CarCrashStateId.PreCrash:
                    return new CarViewCrashStatePreCrash(this.Model, this.View);

                case CarCrashStateId.Initialize:
                    return new CarViewCrashStateInitialize(this.Model, this.View);

                case CarCrashStateId.WaitForContact:
                    return new CarViewCrashStateWaitForContact(this.Model, this.View);

                case CarCrashStateId.WaitForCollision:
                    return new CarViewCrashStateWaitForCollision(this.Model, this.View);

                case CarCrashStateId.LoserKick:
                    return new CarViewCrashStateLoserKick(this.Model, this.View, this.CrashDataProvider);

                case CarCrashStateId.WinnerKick:
                    return new CarViewCrashStateWinnerKick(this.Model, this.View, this.CrashDataProvider);

                case CarCrashStateId.Pose:
                    return new CarViewCrashStatePose(this.Model, this.View);

                case CarCrashStateId.End:
                    return new CarViewCrashStateEnd(this.Model, this.View, this.MessengerHub);

                // An id with no case here is logged as an error and then raises
                // ArgumentOutOfRangeException, so a new enum value needs a matching case.
                default:
                    Feedback.Error(LOG_TAG, ("Unknown StateID: " + stateId.ToString()));
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
