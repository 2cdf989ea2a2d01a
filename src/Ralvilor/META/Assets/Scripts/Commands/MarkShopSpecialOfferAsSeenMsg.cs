/*
 * A request message that names the offer by its id string; the nested Success and Failure reply
 * types are both empty, so the answer carries only the outcome.
 */
using Happy.Messages;

namespace Crashers
{
	/// <summary>
	/// Marks a shop special offer as seen.
	/// </summary>
	public class MarkShopSpecialOfferAsSeenMsg : HappyMessageBase
	{
		public string ShopSpecialOfferId;

		public MarkShopSpecialOfferAsSeenMsg(object sender, string shopSpecialOfferId) : base(sender)
		{
			ShopSpecialOfferId = shopSpecialOfferId;
		}

		public class Success : HappyMessageBase
		{
			public Success(object sender) : base(sender)
			{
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
