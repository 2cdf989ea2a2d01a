/*
 * Two message types for the Happy.Messages hub: one carries a loaded root GameObject and the other
 * a GameObject to unload. Both also carry an asset id and a loader id. Each property is assigned
 * once in its constructor and has a private setter.
 */
using Happy.Messages;
using UnityEngine;

namespace Crashers
{
	public class AssetLoadedMsg : HappyMessageBase
	{
		public GameObject RootObject { get; private set; }
		public string AssetId { get; private set; }
		public string LoaderId { get; private set; }
		public AssetLoadedMsg(object sender, GameObject gameObject, string assetId, string loaderId) : base(sender) {
			RootObject = gameObject;
			AssetId = assetId;
			LoaderId = loaderId;
		}
	}

	public class AssetUnloadedMsg : HappyMessageBase
	{
		public GameObject GameObjectToUnload { get; private set; }
		public string AssetId { get; private set; }
		public string LoaderId { get; private set; }
		public AssetUnloadedMsg(object sender, GameObject gameObjectToUnload, string assetId, string loaderId) : base(sender) {
			GameObjectToUnload = gameObjectToUnload;
			AssetId = assetId;
			LoaderId = loaderId;
		}
	}

}
