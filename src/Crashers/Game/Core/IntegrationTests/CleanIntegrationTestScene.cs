/*
 * On disable, disposes the injected asset provider and, unless ResetGlobalCompositionRoot is
 * false, destroys the global composition root's GameObject. Start only logs an error when this
 * object has no CompositionRoot.
 */
using Zenject;
using UnityEngine;

namespace Crashers
{
    public class CleanIntegrationTestScene : MonoBehaviour
    {
        [Inject]
        IAssetProvider AssetProvider;

        public bool ResetGlobalCompositionRoot = true;

        void Start()
        {
            if (GetComponent<CompositionRoot>() == null)
            {
                Debug.LogError("CompositionRoot missing!");
            }
        }

        void OnDisable()
        {
            if (AssetProvider != null)
            {
                AssetProvider.Dispose();
            }
            if (ResetGlobalCompositionRoot)
            {
                Destroy(GlobalCompositionRoot.Instance.gameObject);
            }
        }
    }
}
