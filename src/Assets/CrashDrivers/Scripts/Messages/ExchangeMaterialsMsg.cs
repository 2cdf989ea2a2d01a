/*
 * Defines a hub message naming one material id to exchange. Nested Success holds a dictionary of
 * MaterialData keyed by string, and nested Failure holds no data.
 */
using System.Collections.Generic;
using Happy.Messages;

namespace Crashers {
	public class ExchangeMaterialsMsg : HappyMessageBase {
		public string ExchangedMaterialId;

		public ExchangeMaterialsMsg(object sender, string exchangedMaterialId) : base(sender) {
			ExchangedMaterialId = exchangedMaterialId;
		}

		public static void _ForceAoT() {
			HappyMessengerHub hub = null;
			hub.Publish<ExchangeMaterialsMsg>(new ExchangeMaterialsMsg(null, null));
			hub.Publish<Success>(new Success(null, null));
			hub.Publish<Failure>(new Failure(null));
			hub.Subscribe<ExchangeMaterialsMsg>(_ => { });
			hub.Subscribe<Success>(_ => { });
			hub.Subscribe<Failure>(_ => { });
		}

		public class Success : HappyMessageBase {
			/// <summary>
			/// Stores the dictionary reference passed in rather than a copy. Later changes the
			/// publisher makes to that dictionary are therefore visible to subscribers.
			/// </summary>
			public Dictionary<string, MaterialData> Materials;

			public Success(object sender, Dictionary<string, MaterialData> materials) : base(sender) {
				Materials = materials;
			}
		}
		public class Failure : HappyMessageBase {
			public Failure(object sender) : base(sender) {}
		}
	}
}
