/*
 * Two calibration states: waiting, or input allowed.
 */
namespace Crashers
{
	public enum InputLagCalibrationState
	{
		Waiting,
		InputAllowed
	}
}
