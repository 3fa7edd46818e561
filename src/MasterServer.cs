using System;
using UnityEngine;

public class MasterServer : MonoBehaviour
{
    public class NoticeBoardMetadata
    {
        public DateTime lastViewTime;
        public int viewCount;
        public long noticeVersion;
    }

    public enum NoticePushType
    {
        None,
        EnterGame,
        EveryDay,
        FirstEnterGame,
    }

    private static MasterServer instance;
    public static MasterServer Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(MasterServer)) as MasterServer;
                if (!instance)
                {
                    Debug.Log("Can not find MasterServer instance");
                }
            }
            return instance;
        }
    }

    public class Config
    {
        public bool offline;
        public bool enableGameServer;
        public string gameServer;
        public int gameServerPort;
        public bool versionCheck;
        public string minVersion;
        public string preferVersion;
        public NoticePushType noticePushType;
        public long noticeVersion;
        public bool enablePatchServer;
        public int[] patchVersions;
    }

    public static readonly string ConfigAffix = 
#if PLATFORM_ANDROID
        "Android";
#else
        "iPhone";
#endif

    public string cdnUrl;

    internal Config currentConfig;

    private void Awake()
    {
        instance = this;
        currentConfig = new Config();
    }

    private void OnDisable()
    {
        instance = null;
    }
}
