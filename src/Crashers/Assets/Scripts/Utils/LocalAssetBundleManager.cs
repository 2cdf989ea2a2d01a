using UnityEngine;
using System.Collections.Generic;
using System.IO;
/// <summary>
/// Loads AssetBundles from the application's assets folder and caches them
/// </summary>
public class LocalAssetBundleManager {

	Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();

	static string GetAccessPath( string assetBundeName )
	{
		// get access path to distributed assets
		string accessPath = Application.dataPath + "!assets/";
		// concatenate access to specific AssetBundle name
		return Path.Combine( accessPath, assetBundeName );
	}

	/// <summary>
	/// Only "largecaricons" is preloaded. A null bundle from a failed load is cached too, so later
	/// lookups return null without retrying.
	/// </summary>
	public System.Collections.IEnumerator Co_Init() {
		var req = AssetBundle.LoadFromFileAsync(GetAccessPath("largecaricons"));
		yield return req;
		assetBundles["largecaricons"] = req.assetBundle;
	}

	public AssetBundle GetAssetBundle(string assetBundleName) {

		AssetBundle ab;
		if (assetBundles.TryGetValue(assetBundleName, out ab)) {
			return ab;
		}

		ab = AssetBundle.LoadFromFile(GetAccessPath(assetBundleName));
		// Failed loads are not cached, so each later call tries the file again.
		if (ab != null)
			assetBundles[assetBundleName] = ab;

		return ab;
	}
}
