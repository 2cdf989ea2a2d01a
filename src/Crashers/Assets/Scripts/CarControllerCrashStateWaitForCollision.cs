/*
 * Crash state that, after recording its id, turns the model's wheels off.
 */
using Happy.SimpleStateMachine;
using UnityEngine;

namespace Crashers
{
	public class CarControllerCrashStateWaitForCollision : CarControllerCrashStateBase
	{
		public CarControllerCrashStateWaitForCollision( ICarModel_Writeable carModel) : base(carModel)
		{
		}

		public override CarCrashStateId Id
		{
			get { return CarCrashStateId.WaitForCollision; }
		}

		public override void Enter()
		{
			base.Enter();
			
			Model.WheelsEnabled	=	false;
		}
	}
}
