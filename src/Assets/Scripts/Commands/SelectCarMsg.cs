/*
 * A request message carrying a car id and its weight class, with nested Success and Failure
 * replies. Success returns the newly selected car's config together with the weight class it was
 * selected for.
 */
using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Makes the car the player's current car of its weight class (SelectCarCommand).
	/// </summary>
	public class SelectCarMsg : HappyMessageBase
	{
		public string CarId;
		public WeightClass WeightClass;

		public SelectCarMsg(object sender, string carId, WeightClass weightClass) : base(sender)
		{
			CarId = carId;
			WeightClass = weightClass;
		}

		public class Success : HappyMessageBase
		{
			public CarConfig NewCar;
			public WeightClass WeightClass;

			public Success(object sender, CarConfig newCar, WeightClass weightClass) : base(sender)
			{
				NewCar = newCar;
				WeightClass = weightClass;
			}
		}

		public class Failure : HappyMessageBase
		{
			public Failure(object sender) : base(sender)
			{
			}
		}
	}
}
