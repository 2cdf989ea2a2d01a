using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The player pressed the gear shift button.
	/// </summary>
	public class GearShiftMessageUIButtonPressed : HappyMessageBase
	{
		public GearShiftMessageUIButtonPressed(object sender) : base(sender)
		{
		}
	}
}
