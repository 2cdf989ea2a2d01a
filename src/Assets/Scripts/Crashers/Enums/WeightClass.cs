namespace Crashers
{
	/// <summary>
	/// Weight classes of cars and zones, lightest first (the car dealer shows one page per class in this order).
	/// Parsed by name from the server's zone ids ("Light", "Middle", ...).
	/// </summary>
	public enum WeightClass
	{
		Light,
		Middle,
		Cruiser,
		Heavy,
		Superheavy
	}
}
