/*
 * Builds a fixed set of banner size entries, each pairing one shared network name with two
 * dimensions, as static read-only fields that are created once, before the class is first used.
 */
namespace FyberPlugin
{
	/// <summary>
	/// Holds only static fields, so callers read the entries directly and no instance state is
	/// needed.
	/// </summary>
	public class InMobiNetworkBannerSizes
	{
		/// <summary>
		/// Every entry below receives this same name, so changing it retags all twelve sizes at
		/// once.
		/// </summary>
		private const string NETWORK_NAME = "Inmobi";
		/// <summary>
		/// The two numbers in each field name repeat the two BannerSize arguments in the same
		/// order, here 168 and 28.
		/// </summary>
		public static readonly NetworkBannerSize BANNER_168_28 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(168, 28));
		public static readonly NetworkBannerSize BANNER_216_36 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(216, 36));
		public static readonly NetworkBannerSize BANNER_300_50 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(300, 50));
		public static readonly NetworkBannerSize BANNER_320_48 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(320, 48));
		public static readonly NetworkBannerSize BANNER_320_50 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(320, 50));
		public static readonly NetworkBannerSize BANNER_300_250 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(300, 250));
		public static readonly NetworkBannerSize BANNER_120_600 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(120, 600));
		public static readonly NetworkBannerSize BANNER_468_60 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(468, 60));
		public static readonly NetworkBannerSize BANNER_728_90 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(728, 90));
		public static readonly NetworkBannerSize BANNER_1024_768 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(1024, 768));
		public static readonly NetworkBannerSize BANNER_320_480 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(320, 480));
		/// <summary>
		/// The fields are independent of one another, so adding a size means adding another field
		/// built the same way.
		/// </summary>
		public static readonly NetworkBannerSize BANNER_1280_800 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(1280, 800));
	}
}
