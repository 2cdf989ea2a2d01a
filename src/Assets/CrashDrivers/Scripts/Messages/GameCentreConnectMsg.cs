/*
 * Wraps a GSRequestData and exposes its signature, publicKeyUrl, salt, timestamp, errorCode and
 * errorDescription entries as typed properties. Nested Success and Failure each take an
 * AuthenticationResponse and keep only its JSONString.
 */
using Happy.Messages;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace Crashers {
	public class GameCentreConnectMsg : HappyMessageBase {
		private static GSRequestData MessageData;

		public GameCentreConnectMsg(object sender, GSRequestData msgData) : base(sender) {
			MessageData = msgData;
		}

		/// <summary>
		/// Each property checks ContainsKey first and returns a default when the key is absent:
		/// string.Empty for the string properties and 0 for the long ones.
		/// </summary>
		public string Signature {
			get { return MessageData.ContainsKey("signature") ? MessageData.GetString("signature") : string.Empty; }
		}
		public string PublicKeyUrl {
			get { return MessageData.ContainsKey("publicKeyUrl") ? MessageData.GetString("publicKeyUrl") : string.Empty; }
		}
		public string Salt {
			get { return MessageData.ContainsKey("salt") ? MessageData.GetString("salt") : string.Empty; }
		}
		public long Timestamp {
			// The result of GetLong is cast to long. When the "timestamp" key is missing, the
			// getter returns 0 without calling GetLong.
			get { return MessageData.ContainsKey("timestamp") ? (long)MessageData.GetLong("timestamp") : 0; }
		}
		public long ErrorCode {
			// Uses the same lookup as Timestamp. A missing "errorCode" entry reads as 0, which
			// makes it indistinguishable from an explicit 0 stored under that key.
			get { return MessageData.ContainsKey("errorCode") ? (long)MessageData.GetLong("errorCode") : 0; }
		}
		public string ErrorDescription {
			get { return MessageData.ContainsKey("errorDescription") ? MessageData.GetString("errorDescription") : string.Empty; }
		}

		public static void _ForceAoT() {
			HappyMessengerHub hub = null;
			hub.Publish<GameCentreConnectMsg>(new GameCentreConnectMsg(null, null));
			hub.Publish<Success>(new Success(null, null));
			hub.Publish<Failure>(new Failure(null, null));
			hub.Subscribe<GameCentreConnectMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}

		public class Success : HappyMessageBase {
			public Success(object sender, AuthenticationResponse response) : base(sender) {
				// Only the response's JSONString is kept, not the response object, so subscribers
				// receive that string.
				Response = response.JSONString;
			}
			public string Response {
				get;
				private set;
			}
		}

		public class Failure : HappyMessageBase {
			/// <summary>
			/// Mirrors Success: the failure response is likewise reduced to its JSONString.
			/// </summary>
			public Failure(object sender, AuthenticationResponse response) : base(sender) {
				Response = response.JSONString;
			}
			public string Response {
				get;
				private set;
			}
		}
	}
}
