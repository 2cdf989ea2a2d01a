using System.Collections.Generic;

namespace Crashers
{
	/// <summary>
	/// One kick of a crash (a list of them per winner and loser in the crash file): after Delay seconds the car gets the
	/// global force (GlobalKickX/Y/Z) at its kick rig point, and the effects of TriggeredPS are switched on or off at
	/// their locations (effect name -> on).
	/// </summary>
	public class KickValues
	{
		//empty constructor needed for Serialization
		public KickValues ()
		{
		}

		public float Delay;
		public KickRigPosition KickRigPosition;

		public float GlobalKickX;
		public float GlobalKickY;
		public float GlobalKickZ;

		public Dictionary<EffectLocationRig.EffectLocation, Dictionary<string, bool>> TriggeredPS;

		public static KickValues GetEmptyElement ()
		{
			KickValues element = new KickValues ();
			element.KickRigPosition = KickRigPosition.FrontCrashPoint;
			element.TriggeredPS = new Dictionary<EffectLocationRig.EffectLocation, Dictionary<string, bool>> ();
			return element;
		}
	}
}
