// Stand-in for the AssetBundles manager: there are no bundles to download, the local ones are
// there at once, so its manifest loads as soon as it is asked for.
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
    public static class AssetBundleManager
    {
        public enum LogMode
        {
            All,
            JustErrors,
        }

        public static LogMode logMode = LogMode.All;

        public static AssetBundleManifest AssetBundleManifestObject { get; private set; }

        /// <summary>Nothing is downloaded, so the bundles' address is not kept.</summary>
        public static void SetSourceAssetBundleURL(string url)
        {
        }

        public static void SetDevelopmentAssetBundleServer()
        {
        }

        public static void Reset()
        {
            AssetBundleManifestObject = null;
        }

        public static IEnumerator Initialize()
        {
            AssetBundleManifestObject = new AssetBundleManifest();
            yield break;
        }
    }
}
