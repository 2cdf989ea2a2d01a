namespace Crashers
{
	/// <summary>
	/// Values follow declaration order with None at 0, so a default-initialised state reports no
	/// loss scenario.
	/// </summary>
	public enum LossMessagingState
	{
		/// <summary>
		/// No lose scenario detected
		/// </summary>
		None,				

		/// <summary>
		/// The player hasn't executed the launch correctly
		/// </summary>
		MissedLaunch,		

		/// <summary>
		/// The player hasn't executed gear shifts correctly
		/// </summary>
		MissedGearShifts,	

		/// <summary>
		/// The player doesn't have equipped enough powerups to win, but could
		/// </summary>
		ImpossibleWithoutUpgrading,		

		/// <summary>
		/// The player cannot win against the car as long as the uses the same car and equipment
		/// </summary>
		Impossible,			

		/// <summary>
		/// Multiple Errors, show generic message
		/// </summary>
		Multiple
	}
}
