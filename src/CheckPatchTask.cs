/*
 * Sets up AssetBundleManager from either the bundled StreamingAssets copy or a versioned folder on
 * the CDN, then marks the task done. The server source is chosen only when the network is
 * reachable, the patch server is enabled in MasterServer's current config and that config lists
 * currentPatchVersion. A failed server setup resets the manager and falls back to the local copy.
 * If the local copy fails, a message box offers to quit and the task never completes.
 */
using UnityEngine;
using AssetBundles;
using System.Collections;

public class CheckPatchTask : MonoBehaviour, ITask
{
    public string bundleUri;
    public string messageBoxName;
    public bool enableDebug = false;

    public int currentPatchVersion = 100;

    private float progress = 0f;

    private bool isDone = false;

    private bool successFlag = false;


    public float Progress
    {
        get
        {
            return progress;
        }
    }

    public bool IsDone
    {
        get
        {
            return isDone;
        }
    }

    public void StartTask()
    {
        StartCoroutine(Initialize());
    }

    IEnumerator Initialize()
    {
        AssetBundleManager.logMode = AssetBundles.AssetBundleManager.LogMode.JustErrors;
        string localPath = string.Format("{0}/AssetBundles/",Application.streamingAssetsPath);
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            localPath = string.Format("file://{0}", localPath);
        }
        // Example: patchVersions {100, 101} with currentPatchVersion 100, a reachable network and
        // the patch server enabled selects the folder cdnUrl/bundleUri/v100/.
        bool useLocal = false;
        var config = MasterServer.Instance.currentConfig;
        if (Application.internetReachability== NetworkReachability.NotReachable)
        {
            useLocal = true;
        }
        else if (config.enablePatchServer && System.Linq.Enumerable.Contains(config.patchVersions, currentPatchVersion))
        {
            useLocal = false;
        }
        else
        {
            useLocal = true;
        }

        if(useLocal)
        {
            // Initialize AssetBundleManifest which loads the AssetBundleManifest object.
            yield return StartCoroutine(InitializeManager(localPath));
        }
        else
        {
            // Initialize AssetBundleManifest which loads the AssetBundleManifest object.
            string path = string.Format("{0}/{1}/v{2}/",MasterServer.Instance.cdnUrl,bundleUri,currentPatchVersion);
            yield return StartCoroutine(InitializeManager(path));
        }


        // successFlag holds the result of the last InitializeManager run, so it must be read only
        // after that coroutine has finished, as the yield above ensures.
        if (successFlag)
        {
            OnAssetBundleSuccess();
        }
        else
        {
            if(useLocal)
            {
                OnLocalAssetBundleFailed();
            }
            else
            {
                if (enableDebug)
                {
                    Debug.Log("Failed to download server AssetBundles, use local instead.");
                }

                AssetBundleManager.Reset();
                yield return StartCoroutine(InitializeManager(localPath));

                if (successFlag)
                {
                    OnAssetBundleSuccess();
                }
                else
                {
                    OnLocalAssetBundleFailed();
                }
            }

        }
    }

    /// <summary>
    /// Shows a one-button error dialog whose result goes to OnMessageBox. isDone stays false, so
    /// the startup sequence does not move on.
    /// </summary>
    private void OnLocalAssetBundleFailed()
    {
        if (enableDebug)
        {
            Debug.LogFormat("Failed to load local AssetBundle.");
        }

        MessageBoxManager.MessageBoxArgs mra = new MessageBoxManager.MessageBoxArgs();
        mra.titleText = "数据错误";
        mra.messageText = "游戏资源错误\n请重新安装游戏！";
        mra.yesText = "确定";
        mra.resultCallback = OnMessageBox;
        MessageBoxManager.Instance.Open(messageBoxName, mra);
    }

    private void OnAssetBundleSuccess()
    {
        if (enableDebug)
        {
            Debug.LogFormat("AssetBundle initialized.");
        }
        isDone = true;
        progress = 1;
    }

    // Callback function for message box dialog.
    private void OnMessageBox(MessageBoxResult result)
    {
        // A Yes answer quits the application; any other result only closes the dialog.
        if (result == MessageBoxResult.Yes)
        {
            Application.Quit();
        }
        MessageBoxManager.Instance.Close(messageBoxName, true, MessageBoxResult.None);
    }

    /// <summary>
    /// A null url selects AssetBundleManager's development server; otherwise url is used as the
    /// bundle source. Success means a manifest object exists once Initialize's request, if any, has
    /// run.
    /// </summary>
    private IEnumerator InitializeManager(string url)
    {
        if (null == url)
        {
            if(enableDebug)
            {
                Debug.LogFormat("Initialize Manager with development mode.");
            }
            AssetBundleManager.SetDevelopmentAssetBundleServer();
        }
        else
        {
            if(enableDebug)
            {
                Debug.LogFormat("Initialize Manager. url={0}",url);
            }
            AssetBundleManager.SetSourceAssetBundleURL(url);
        }

        // Initialize AssetBundleManifest which loads the AssetBundleManifest object.
        var request = AssetBundleManager.Initialize();
        if (request != null)
            yield return StartCoroutine(request);

        successFlag = AssetBundleManager.AssetBundleManifestObject != null;
    }
}
