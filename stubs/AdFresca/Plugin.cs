// Stand-in for the AdFresca SDK (AdFresca: Plugin, Purchase, PurchaseBuilder, RewardItem), the "Nudge" marketing and
// telemetry service: it initialises and takes the session, parameters and purchases the game logs, and sends none of
// them; no promotion is ever available, so Load/Show show nothing and no reward item is ever given.
namespace AdFresca
{
	public class Plugin
	{
		static Plugin instance;

		public static Plugin Instance
		{
			get
			{
				if (instance == null)
					instance = new Plugin();
				return instance;
			}
		}

		public void Init(string apiKey)
		{
		}

		public void SetTestMode(bool enabled)
		{
		}

		public void SignInAsGuest(string userId)
		{
		}

		public void StartSession()
		{
		}

		public void Load(int eventIndex)
		{
		}

		public void Show()
		{
		}

		public void FinishRewardClaim(string rewardToken)
		{
		}

		public void SetCustomParameter(string key, long value)
		{
		}

		public void SetCustomParameter(string key, bool value)
		{
		}

		public void IncrCustomParameter(string key, long amount = 1)
		{
		}

		public void LogPurchase(Purchase purchase)
		{
		}

		public void CancelPromotionPurchase()
		{
		}
	}

	public class Purchase
	{
		public enum Type { ACTUAL_ITEM, IN_GAME, REAL_MONEY, Hard, Soft }

		public Type PurchaseType { get; internal set; }
		public string ItemId { get; internal set; }
		public string ItemName { get; internal set; }
		public double Price { get; internal set; }
		public string CurrencyCode { get; internal set; }
	}

	public class PurchaseBuilder
	{
		readonly Purchase purchase = new Purchase();

		public PurchaseBuilder(Purchase.Type type)
		{
			purchase.PurchaseType = type;
		}

		public PurchaseBuilder WithItemId(string itemId)
		{
			purchase.ItemId = itemId;
			return this;
		}

		public PurchaseBuilder WithItemName(string itemName)
		{
			purchase.ItemName = itemName;
			return this;
		}

		public PurchaseBuilder WithPrice(double price)
		{
			purchase.Price = price;
			return this;
		}

		public PurchaseBuilder WithCurrencyCode(string currencyCode)
		{
			purchase.CurrencyCode = currencyCode;
			return this;
		}

		public static explicit operator Purchase(PurchaseBuilder builder)
		{
			return builder.purchase;
		}
	}

	// A reward the marketing service grants (read from the Android plugin's item); the stand-in never grants one.
	public class RewardItem
	{
		public string name;
		public int quantity;
		public string securityToken;

		public RewardItem(UnityEngine.AndroidJavaObject javaItem)
		{
			name = javaItem.Get<string>("name");
			quantity = javaItem.Get<int>("quantity");
			securityToken = javaItem.Get<string>("securityToken");
		}
	}
}
