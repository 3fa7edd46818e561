// Stand-in for UnityEngine's Application: paths, platform and quitting for a console run with no network.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>The environment variable that names the folder of persistentDataPath.</summary>
        internal const string PersistentDataVariable = "UNITY_PERSISTENT_DATA_PATH";

        /// <summary>The folder UNITY_PERSISTENT_DATA_PATH names (else ./PersistentData), made if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(PersistentDataVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                }
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static string version
        {
            get { return "1.0.0"; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.NotReachable; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        /// <summary>Asks the Player to stop: PlayerLoop.QuitRequested becomes true.</summary>
        public static void Quit()
        {
            PlayerLoop.RequestQuit();
        }

        /// <summary>There is no browser: the address is logged.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        internal static void Reset()
        {
            targetFrameRate = -1;
            backgroundLoadingPriority = ThreadPriority.BelowNormal;
        }
    }
}
