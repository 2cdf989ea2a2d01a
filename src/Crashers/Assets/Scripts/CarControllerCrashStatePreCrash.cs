/*
 * Crash state whose update moves the model along its direction by total speed times the fixed time
 * step.
 */
using Happy.SimpleStateMachine;
using UnityEngine;

namespace Crashers
{
	public class CarControllerCrashStatePreCrash : CarControllerCrashStateBase
	{
		public CarControllerCrashStatePreCrash( ICarModel_Writeable carModel) : base(carModel)
		{
		}

		public override CarCrashStateId Id
		{
			get { return CarCrashStateId.PreCrash; }
		}

		public override void Update()
		{
			Model.Position				+=	Model.Direction * Model.SpeedTotal * Time.fixedDeltaTime;

			base.Update();
		}
	}
}
