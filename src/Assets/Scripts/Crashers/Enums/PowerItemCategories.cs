namespace Crashers
{
	/// <summary>
	/// The power item categories (IPowerItemInfo.Category), numbered from 1.
	/// </summary>
	public static class PowerItemCategories
	{
		public const int PARACHUTE = 1;
		public const int HOMINGROCKET = 2;
		public const int GIANTFIST = 3;
		public const int SPIKEDFRONTBUMPER = 4;
		public const int REINFORCEDROOF = 5;
	}
}
