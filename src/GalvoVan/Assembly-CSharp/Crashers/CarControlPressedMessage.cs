using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The player pressed a lane change control.
	/// </summary>
	public class CarControlPressedMessage : HappyMessageBase
	{
		public CarDirection Direction;

		public CarControlPressedMessage(object sender, CarDirection direction) : base(sender)
		{
			Direction = direction;
		}
	}
}
