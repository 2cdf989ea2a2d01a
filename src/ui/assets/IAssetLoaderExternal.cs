using System.Collections;

namespace Crashers.AssetProviderSystem
{
    /// <summary>
    /// Loads scenes from the asset bundles downloaded from the server.
    /// </summary>
    public interface IAssetLoaderExternal
    {
        /// <summary>
        /// Coroutines: the load is done only once the caller has run the returned enumerator to its
        /// end.
        /// </summary>
        IEnumerator Co_LoadExternalSceneBundleCached(string bundleName, string loaderId);
        IEnumerator Co_LoadAllExternalSceneBundlesCached(string loaderId);
    }
}
