/*
 * Fetches the platform-specific server config JSON from the CDN into MasterServer, and decides
 * whether the notice board should be shown, saving view records through SaveHelper with
 * EncryptionService. StartTask only marks the task complete with full progress. DoWork holds the
 * download path: a request error, an empty body or JSON that does not parse leaves the existing
 * config in place and flags it offline.
 */
using Newtonsoft.Json.Converters;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Dravetix;
using Dravetix.LocalServer;
using System.Reflection;

/// <summary>
/// 获取远端的Config数据，并且处理
/// </summary>
public class DownloadConfigTask : MonoBehaviour, ITask
{
    /// <summary>
    /// Logger named after the declaring type, which is found by reflection in this static
    /// initializer.
    /// </summary>
    private static readonly ILogger logger = new UnityLogger(MethodInfo.GetCurrentMethod().DeclaringType);

    public Text hintText;
    /// <summary>
    /// {0} receives MasterServer.ConfigAffix, giving config/serverConfig_Android.json on Android
    /// builds and config/serverConfig_iPhone.json otherwise.
    /// </summary>
    public string configUri = "config/serverConfig_{0}.json";
    private float progress = 0;

    private bool done = false;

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

    IEnumerator DoWork()
    {
        string configPath = string.Format(configUri, MasterServer.ConfigAffix);
        string configUrl = string.Format("{0}/{1}", MasterServer.Instance.cdnUrl, configPath);
        logger.Info("Download config from {0}", configUrl);
        var www = UnityWebRequest.Get(configUrl);
        yield return www.SendWebRequest();
        MasterServer.Config config = null;
        // A request counts as successful only when its error text is empty and neither the network
        // nor the HTTP error flag is set.
        if (string.IsNullOrEmpty(www.error) && !www.isNetworkError && !www.isHttpError)
        {
            var str = www.downloadHandler.text;
            if (string.IsNullOrEmpty(str))
            {
                logger.Warn("Invalid config.");
            }
            else
            {
                try
                {
                    config = JsonExtension.FromJson<MasterServer.Config>(str);
                }
                catch (Exception)
                {
                    logger.Error("Invalid config.");
                }
            }
        }
        else
        {
            logger.Warn("Failed to download config." + www.error);
        }

        if (config == null)
        {
            // Only the offline flag of the current config changes here; its other fields keep
            // their earlier values.
            MasterServer.Instance.currentConfig.offline = true;
        }
        else
        {
            logger.Info("Download config success. config={0}", config.ToJson());

            MasterServer.Instance.currentConfig = config;
        }
        progress = 1;
        done = true;
    }

    /// <summary>
    /// Returns whether the notice of the given version should be pushed, and saves updated metadata
    /// only when it is. EnterGame always pushes. EveryDay pushes unless this version was already
    /// seen today, resetting viewCount to 0 on a new version. FirstEnterGame pushes on a new
    /// version or while viewCount is still 0. Example with EveryDay: version 5 seen yesterday and
    /// version 5 now pushes with viewCount raised by one, while version 6 pushes with viewCount 0.
    /// </summary>
    private bool ProcessNotice(MasterServer.NoticePushType type, long version)
    {
        string metadataPath = $"{Application.persistentDataPath}/NoticeBoardMetadata.json";
        var metadata = TryLoadFromJson<MasterServer.NoticeBoardMetadata>(metadataPath);
        bool push = false;
        if (metadata == null)
        {
            metadata = new MasterServer.NoticeBoardMetadata();
            // Missing or unreadable metadata starts from DateTime.MinValue with viewCount 0, so a
            // first EveryDay check always pushes.
            metadata.lastViewTime = DateTime.MinValue;
        }
        switch (type)
        {
            case MasterServer.NoticePushType.EnterGame:
                metadata.lastViewTime = DateTime.Now;
                ++metadata.viewCount;
                metadata.noticeVersion = version;
                push = true;
                break;
            case MasterServer.NoticePushType.EveryDay:
                if (metadata.noticeVersion == version && metadata.lastViewTime.IsSameDay(DateTime.Now))
                {
                    push = false;
                }
                else
                {
                    metadata.lastViewTime = DateTime.Now;
                    if (metadata.noticeVersion != version)
                    {
                        metadata.viewCount = 0;
                        metadata.noticeVersion = version;
                    }
                    else
                    {
                        ++metadata.viewCount;
                    }
                    push = true;
                }
                break;
            case MasterServer.NoticePushType.FirstEnterGame:
                if (metadata.noticeVersion != version)
                {
                    metadata.lastViewTime = DateTime.Now;
                    metadata.viewCount = 1;
                    metadata.noticeVersion = version;
                    push = true;
                }
                else if (metadata.viewCount == 0)
                {
                    metadata.lastViewTime = DateTime.Now;
                    ++metadata.viewCount;
                    metadata.noticeVersion = version;
                    push = true;
                }
                else
                {
                    push = false;
                }
                break;
            default:
                push = false;
                break;
        }

        if (push)
        {
            var encryption = EncryptionService.Instance;
            SaveHelper.Save(metadata, metadataPath, encryption, new StringEnumConverter());
        }

        return push;
    }

    /// <summary>
    /// Returns default(T) when the file is missing or SaveHelper.Load throws; the exception is
    /// logged, not rethrown.
    /// </summary>
    private T TryLoadFromJson<T>(string path)
    {
        if (!System.IO.File.Exists(path))
        {
            return default(T);
        }
        var encryption = EncryptionService.Instance;
        T value = default(T);
        try
        {
            value = SaveHelper.Load<T>(path, encryption);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
            value = default(T);
        }
        return value;
    }
}
