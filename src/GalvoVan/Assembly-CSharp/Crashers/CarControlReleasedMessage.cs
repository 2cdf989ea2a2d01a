using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// The player released a lane change control.
	/// </summary>
	public class CarControlReleasedMessage : HappyMessageBase
	{
		public CarDirection Direction;

		public CarControlReleasedMessage(object sender, CarDirection direction) : base(sender)
		{
			Direction = direction;
		}
	}
}
