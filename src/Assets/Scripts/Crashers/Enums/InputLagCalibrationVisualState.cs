/*
 * Visual calibration steps, declared in countdown order from Waiting to Done.
 */
namespace Crashers
{
	public enum InputLagCalibrationVisualState
	{
		Waiting,
		GetReady,
		Three,
		Two,
		One,
		Now,
		Done
	}
}
