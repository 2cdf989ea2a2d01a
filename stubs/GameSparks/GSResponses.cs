// Stand-in for the GameSparks server and SDK (GameSparks.Api.Responses): the responses the game reads, with the
// members it reads (fields of the response's JSON, camelCase as on the wire).
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	/// <summary>
	/// Gives typed, read-only views of the answers the in-process Server produces: each response
	/// keeps the answer's GSData, and its properties read camelCase fields by name. List properties
	/// go through the base's List, which returns an empty list when the field is missing. Nested
	/// item classes share the item's BaseData, so the same getters read one entry. SwitchSummary is
	/// null when the answer has no switchSummary.
	/// </summary>
	public class LogEventResponse : GSTypedResponse
	{
		public LogEventResponse(GSData data) : base(data) { }
	}

	public class AuthenticationResponse : GSTypedResponse
	{
		public AuthenticationResponse(GSData data) : base(data) { }

		public string UserId { get { return response.GetString("userId"); } }

		/// <summary>The other account the social id belongs to, when the connect could switch to it.</summary>
		public _Player SwitchSummary
		{
			get { GSData summary = response.GetGSData("switchSummary"); return summary != null ? new _Player(summary) : null; }
		}

		public class _Player : GSData
		{
			public _Player(GSData data) : base(data.BaseData) { }

			public string Id { get { return GetString("id"); } }
		}
	}

	public class AccountDetailsResponse : GSTypedResponse
	{
		public AccountDetailsResponse(GSData data) : base(data) { }

		public GSData VirtualGoods { get { return response.GetGSData("virtualGoods"); } }
	}

	public class ListVirtualGoodsResponse : GSTypedResponse
	{
		public ListVirtualGoodsResponse(GSData data) : base(data) { }

		public IEnumerable<_VirtualGood> VirtualGoods { get { return List("virtualGoods", item => new _VirtualGood(item)); } }

		public class _VirtualGood : GSData
		{
			public _VirtualGood(GSData data) : base(data.BaseData) { }

			public string ShortCode { get { return GetString("shortCode"); } }

			public string Name { get { return GetString("name"); } }

			public string Type { get { return GetString("type"); } }

			public string GooglePlayProductId { get { return GetString("googlePlayProductId"); } }

			public string IosAppStoreProductId { get { return GetString("iosAppStoreProductId"); } }

			public string Description { get { return GetString("description"); } }

			public long? Currency1Cost { get { return GetLong("currency1Cost"); } }

			public long? Currency2Cost { get { return GetLong("currency2Cost"); } }

			/// <summary>The good's own properties, as the game's designers set them on the server.</summary>
			public GSData PropertySet { get { return GetGSData("propertySet"); } }
		}
	}

	public class BuyVirtualGoodResponse : GSTypedResponse
	{
		public BuyVirtualGoodResponse(GSData data) : base(data) { }

		public IEnumerable<_Boughtitem> BoughtItems { get { return List("boughtItems", item => new _Boughtitem(item)); } }

		public class _Boughtitem : GSData
		{
			public _Boughtitem(GSData data) : base(data.BaseData) { }

			public string ShortCode { get { return GetString("shortCode"); } }
		}
	}

	public class SocialDisconnectResponse : GSTypedResponse
	{
		public SocialDisconnectResponse(GSData data) : base(data) { }
	}

	public class ChangeUserDetailsResponse : GSTypedResponse
	{
		public ChangeUserDetailsResponse(GSData data) : base(data) { }
	}

	public class PushRegistrationResponse : GSTypedResponse
	{
		public PushRegistrationResponse(GSData data) : base(data) { }
	}

	public class AroundMeLeaderboardResponse : GSTypedResponse
	{
		public AroundMeLeaderboardResponse(GSData data) : base(data) { }

		public IEnumerable<_LeaderboardData> Data { get { return List("data", item => new _LeaderboardData(item)); } }

		public class _LeaderboardData : LeaderboardEntry
		{
			public _LeaderboardData(GSData data) : base(data) { }
		}
	}

	public class LeaderboardDataResponse : GSTypedResponse
	{
		public LeaderboardDataResponse(GSData data) : base(data) { }

		public IEnumerable<_LeaderboardData> Data { get { return List("data", item => new _LeaderboardData(item)); } }

		public class _LeaderboardData : LeaderboardEntry
		{
			public _LeaderboardData(GSData data) : base(data) { }
		}
	}

	/// <summary>One row of a leaderboard: rank, player and the leaderboard's own values.</summary>
	public class LeaderboardEntry : GSData
	{
		public LeaderboardEntry(GSData data) : base(data.BaseData) { }

		public long? Rank { get { return GetLong("rank"); } }

		public string UserName { get { return GetString("userName"); } }

		public string UserId { get { return GetString("userId"); } }

		public long? GetNumberValue(string name) { return GetLong(name); }
	}
}
