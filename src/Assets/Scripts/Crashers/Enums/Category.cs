namespace Crashers
{
	/// <summary>
	/// Power-up categories (IPowerItemInfo.Category) that change the car's speed or its mass.
	/// </summary>
	public static class Category
	{
		public const int Speed = 1;
		public const int Mass = 3;
	}
}
