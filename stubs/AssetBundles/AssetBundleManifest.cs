// Stand-in for UnityEngine.AssetBundleManifest: the loaded manifest, with no bundles listed.
namespace UnityEngine
{
    public class AssetBundleManifest : Object
    {
    }
}
