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

        public static string BaseDownloadingURL { get; private set; }

        public static AssetBundleManifest AssetBundleManifestObject { get; private set; }

        public static void SetSourceAssetBundleURL(string url)
        {
            BaseDownloadingURL = url;
        }

        public static void SetDevelopmentAssetBundleServer()
        {
            BaseDownloadingURL = null;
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
