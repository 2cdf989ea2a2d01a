/*
 * Registers itself with the injected asset loader after injection, deactivates RootTarget and then
 * destroys its own GameObject.
 */
using Crashers.AssetProviderSystem;
using Happy.Feedback_;
using UnityEngine;
using Zenject;

namespace Crashers
{
	public class RootObject : MonoBehaviour
	{
		public GameObject RootTarget;
	
		[Inject] private IAssetLoader assetLoader;
	
		[PostInject]
		private void RegisterAtAssetLoader()
		{
			assetLoader.RegisterLoadedAsset(this);
			RootTarget.SetActive(false);
			Destroy(gameObject);
		}
	
		private void Awake()
		{
			Feedback.Log("RootObject", "Awake {0}", name);
		}
	}
}
