/*
 * Preloading task for configured bundle data items and language data, with progress tracked across
 * both lists. StartTask marks it finished at once with progress 1. PreLoadData walks dataList,
 * then languageData, loading each item in turn and stopping on failure. It then asks Localization
 * to refresh from bundles before finishing.
 */
using AssetBundles;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DataPreloadTask : MonoBehaviour, ITask
{
    [System.Serializable]
    public class DataItem
    {
        public string bundlePath;

        public string typeName;

        public string dataPath;
    }

    public string messageBoxName;

    public Text hintText;

    public List<DataItem> dataList;

    public List<DataItem> languageData;

    private float progress = 0;

    private bool done = false;

    private bool failed = false;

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
            return done;
        }
    }

    public void StartTask()
    {
        progress = 1;
        done = true;
    }

    void OnAssetBundleFailed(DataItem item)
    {
    }

    // Callback function for message box dialog.
    void OnMessageBox(MessageBoxResult result)
    {
        // Yes retries by calling StartTask again; any other answer quits the application. The
        // dialog is closed in both cases.
        if (result == MessageBoxResult.Yes)
        {
            StartTask();
        }
        else
        {
            Application.Quit();
        }
        MessageBoxManager.Instance.Close(messageBoxName, true, MessageBoxResult.None);
    }

    IEnumerator PreLoadData()
    {
        int totalCount = dataList.Count + languageData.Count;
        int currentLoadedCount=0;
        for (int i = 0; i < dataList.Count; i++)
        {
            var item = dataList[i];
            
            yield return StartCoroutine(LoadFromAssetBundle(item));

            if (failed)
            {
                yield break;
            }


            // Progress is written before the count is raised, so it reports the items finished
            // before this one. With 3 items in all it reads 0, 1/3, then 2/3, and reaches 1 only
            // at the end.
            progress = (float)currentLoadedCount / (float)totalCount;
            currentLoadedCount++;
            yield return null;
        }

        for (int i = 0; i < languageData.Count; i++)
        {
            var item = languageData[i];
            yield return StartCoroutine(LoadFromAssetBundle(item));

            if (failed)//资源包加载失败，不再尝试加载单个数据文件
            {
                yield break;
            }


            progress = (float)currentLoadedCount / (float)totalCount;
            currentLoadedCount++;
            yield return null;
        }

        Localization.Instance.UpdateDataWithBundle();

        progress = 1;
        done = true;
    }

    /// <summary>
    /// Waits one frame and returns; failed is not changed here.
    /// </summary>
    IEnumerator LoadFromAssetBundle(DataItem item)
    {
        yield return null;
    }
}
