using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Norvonor.AssetManagement
{
    /// <summary>
    /// Loads asset bundles from the streaming assets folder once and keeps them loaded.
    /// </summary>
    public static class AssetBundleManager
    {
        private static readonly Dictionary<string, AssetBundle> _loadedBundles = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// The named asset of the bundle, or null when the bundle or the asset is missing.
        /// </summary>
        public static T LoadObjectFromAssetBundle<T>(string bundleName, string assetName) where T : Object
        {
            if (!_loadedBundles.ContainsKey(bundleName))
            {
                AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, bundleName));
                if (bundle == null)
                {
                    return null;
                }
                _loadedBundles.Add(bundleName, bundle);
            }

            T asset = _loadedBundles[bundleName].LoadAsset<T>(assetName);
            if (asset == null)
            {
                Debug.LogWarning("No asset: " + assetName + " - in the bundle: " + bundleName);
            }
            return asset;
        }
    }
}
