using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Asks the server where the asset bundles for this OS are.
	/// </summary>
	public class RequestAssetBundlesUrlMsg : HappyMessageBase
	{
		public string OS;

		public RequestAssetBundlesUrlMsg(object sender, string os) : base(sender)
		{
			OS = os;
		}

		public class Success : HappyMessageBase
		{
			public string AssetBundleUrl;

			public Success(object sender, string assetBundleUrl) : base(sender)
			{
				AssetBundleUrl = assetBundleUrl;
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
