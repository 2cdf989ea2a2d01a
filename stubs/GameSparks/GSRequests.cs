// Stand-in for the GameSparks server and SDK (GameSparks.Api.Requests): the requests the game sends, with the setters it
// calls. Each setter writes the request's field as on the wire (camelCase); LogEventRequest attributes keep their names.
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
	/// <summary>
	/// Builds the requests the game sends to the in-process Server. Each class passes its base a
	/// factory that wraps the answer's GSData in the matching typed response. Each setter stores
	/// one value through the base's Set, which adds it to the request data and returns the request
	/// so calls can be chained. Send on the base copies that data into the Server's pending queue.
	/// The Server's NameOf then takes the eventKey of a LogEventRequest, or the type name of any
	/// other request, to choose the answer file.
	/// </summary>
	public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
	{
		public LogEventRequest() : base(data => new LogEventResponse(data)) { }

		public LogEventRequest SetEventKey(string eventKey) { return Set("eventKey", eventKey); }

		public LogEventRequest SetEventAttribute(string attributeName, string value) { return Set(attributeName, value); }

		public LogEventRequest SetEventAttribute(string attributeName, long value) { return Set(attributeName, value); }

		public LogEventRequest SetEventAttribute(string attributeName, List<string> value) { return Set(attributeName, value); }

		public LogEventRequest SetEventAttribute(string attributeName, GSData value) { return Set(attributeName, value); }
	}

	public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
	{
		public DeviceAuthenticationRequest() : base(data => new AuthenticationResponse(data)) { }
	}

	public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
	{
		public FacebookConnectRequest() : base(data => new AuthenticationResponse(data)) { }

		public FacebookConnectRequest SetAccessToken(string accessToken) { return Set("accessToken", accessToken); }

		public FacebookConnectRequest SetSwitchIfPossible(bool switchIfPossible) { return Set("switchIfPossible", switchIfPossible); }

		public FacebookConnectRequest SetErrorOnSwitch(bool errorOnSwitch) { return Set("errorOnSwitch", errorOnSwitch); }
	}

	public class GameCenterConnectRequest : GSTypedRequest<GameCenterConnectRequest, AuthenticationResponse>
	{
		public GameCenterConnectRequest() : base(data => new AuthenticationResponse(data)) { }

		public GameCenterConnectRequest SetSwitchIfPossible(bool switchIfPossible) { return Set("switchIfPossible", switchIfPossible); }

		public GameCenterConnectRequest SetPublicKeyUrl(string publicKeyUrl) { return Set("publicKeyUrl", publicKeyUrl); }

		public GameCenterConnectRequest SetTimestamp(long timestamp) { return Set("timestamp", timestamp); }

		public GameCenterConnectRequest SetSignature(string signature) { return Set("signature", signature); }

		public GameCenterConnectRequest SetSalt(string salt) { return Set("salt", salt); }

		public GameCenterConnectRequest SetExternalPlayerId(string externalPlayerId) { return Set("externalPlayerId", externalPlayerId); }

		public GameCenterConnectRequest SetDisplayName(string displayName) { return Set("displayName", displayName); }
	}

	public class GooglePlayConnectRequest : GSTypedRequest<GooglePlayConnectRequest, AuthenticationResponse>
	{
		public GooglePlayConnectRequest() : base(data => new AuthenticationResponse(data)) { }

		public GooglePlayConnectRequest SetSwitchIfPossible(bool switchIfPossible) { return Set("switchIfPossible", switchIfPossible); }
	}

	public class SocialDisconnectRequest : GSTypedRequest<SocialDisconnectRequest, SocialDisconnectResponse>
	{
		public SocialDisconnectRequest() : base(data => new SocialDisconnectResponse(data)) { }

		public SocialDisconnectRequest SetSystemId(string systemId) { return Set("systemId", systemId); }
	}

	public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
	{
		public AccountDetailsRequest() : base(data => new AccountDetailsResponse(data)) { }
	}

	public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
	{
		public ChangeUserDetailsRequest() : base(data => new ChangeUserDetailsResponse(data)) { }

		public ChangeUserDetailsRequest SetNewPassword(string newPassword) { return Set("newPassword", newPassword); }
	}

	public class ListVirtualGoodsRequest : GSTypedRequest<ListVirtualGoodsRequest, ListVirtualGoodsResponse>
	{
		public ListVirtualGoodsRequest() : base(data => new ListVirtualGoodsResponse(data)) { }
	}

	public class BuyVirtualGoodsRequest : GSTypedRequest<BuyVirtualGoodsRequest, BuyVirtualGoodResponse>
	{
		public BuyVirtualGoodsRequest() : base(data => new BuyVirtualGoodResponse(data)) { }

		public BuyVirtualGoodsRequest SetCurrencyType(long currencyType) { return Set("currencyType", currencyType); }

		public BuyVirtualGoodsRequest SetQuantity(long quantity) { return Set("quantity", quantity); }

		public BuyVirtualGoodsRequest SetShortCode(string shortCode) { return Set("shortCode", shortCode); }
	}

	public class GooglePlayBuyGoodsRequest : GSTypedRequest<GooglePlayBuyGoodsRequest, BuyVirtualGoodResponse>
	{
		public GooglePlayBuyGoodsRequest() : base(data => new BuyVirtualGoodResponse(data)) { }

		public GooglePlayBuyGoodsRequest SetSignature(string signature) { return Set("signature", signature); }

		public GooglePlayBuyGoodsRequest SetSignedData(string signedData) { return Set("signedData", signedData); }
	}

	public class PushRegistrationRequest : GSTypedRequest<PushRegistrationRequest, PushRegistrationResponse>
	{
		public PushRegistrationRequest() : base(data => new PushRegistrationResponse(data)) { }

		public PushRegistrationRequest SetPushId(string pushId) { return Set("pushId", pushId); }
	}

	public class AroundMeLeaderboardRequest : GSTypedRequest<AroundMeLeaderboardRequest, AroundMeLeaderboardResponse>
	{
		public AroundMeLeaderboardRequest() : base(data => new AroundMeLeaderboardResponse(data)) { }

		public AroundMeLeaderboardRequest SetLeaderboardShortCode(string shortCode) { return Set("leaderboardShortCode", shortCode); }

		public AroundMeLeaderboardRequest SetEntryCount(long entryCount) { return Set("entryCount", entryCount); }
	}

	public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataRequest, LeaderboardDataResponse>
	{
		public LeaderboardDataRequest() : base(data => new LeaderboardDataResponse(data)) { }

		public LeaderboardDataRequest SetLeaderboardShortCode(string shortCode) { return Set("leaderboardShortCode", shortCode); }

		public LeaderboardDataRequest SetEntryCount(long entryCount) { return Set("entryCount", entryCount); }

		public LeaderboardDataRequest SetOffset(long offset) { return Set("offset", offset); }
	}
}
