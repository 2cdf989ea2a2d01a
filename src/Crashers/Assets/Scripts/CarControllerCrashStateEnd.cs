/*
 * Final crash state: on entering it removes the single speed override effect, then records End as
 * the model's crash state.
 */
using Happy.SimpleStateMachine;
using UnityEngine;

namespace Crashers
{
	public class CarControllerCrashStateEnd : CarControllerCrashStateBase
	{
		public CarControllerCrashStateEnd(ICarModel_Writeable carModel) : base(carModel)
		{
		}

		public override CarCrashStateId Id
		{
			get { return CarCrashStateId.End; }
		}

		public override void Enter()
		{
			RemoveSpeedOverrideEffect();

			base.Enter();
		}
	}
}
