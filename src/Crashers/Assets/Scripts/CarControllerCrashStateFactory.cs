/*
 * Builds a state object for a crash state id, passing each one the same car model. An id it does
 * not know is logged and raises ArgumentOutOfRangeException.
 */
using System;
using Happy.SimpleStateMachine;
using Happy.Feedback_;

namespace Crashers
{
	public class CarControllerCrashStateFactory : ISimpleStateFactory<CarCrashStateId>
	{
		private ICarModel_Writeable	Model;
		private readonly string LOG_TAG = "CarControllerCrashStateFactory";
		
		public CarControllerCrashStateFactory( ICarModel_Writeable carModel )
		{
			Model									=	carModel;
		}
		
		/// <summary>
		/// Each call returns a new instance, so no state object is shared between calls.
		/// </summary>
		public ISimpleState<CarCrashStateId> Create(CarCrashStateId stateId)
		{
			switch( stateId )
			{
				case CarCrashStateId.PreCrash:			return new CarControllerCrashStatePreCrash(Model);
				case CarCrashStateId.Initialize:		return new CarControllerCrashStateInitialize(Model);
				case CarCrashStateId.WaitForContact:	return new CarControllerCrashStateWaitForContact(Model);
				case CarCrashStateId.WaitForCollision:	return new CarControllerCrashStateWaitForCollision(Model);
				case CarCrashStateId.End:				return new CarControllerCrashStateEnd(Model);
				default:
					Feedback.Error(LOG_TAG, "Unknown StateID: " + stateId );
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
