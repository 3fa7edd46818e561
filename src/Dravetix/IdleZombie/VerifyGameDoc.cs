/*
 * Checks the saved game's version before play as an ITask. StartTask reads Version.json from the
 * persistent data path through SaveHelper with the encryption service; a missing file passes, a
 * save version above 1.0.4 opens an error dialog, anything else passes. On failure the task is
 * never marked done, and the dialog's Yes quits the application.
 */
using System.IO;
using Dravetix.LocalServer;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class VerifyGameDoc : MonoBehaviour, ITask
    {
        public string messageBoxName;

        private float progress = 0.0f;
        private bool done;
        public float Progress => progress;
        public bool IsDone => done;

        public void StartTask()
        {
            var path = $"{Application.persistentDataPath}/Version.json";
            var version = TryLoadFromJson<Version>(path);
            // No file means no save yet, which passes the check.
            if (null == version)
            {
                done = true;
                progress = 1.0f;
                return;
            }
            var saveVersion = version.saveVersion;
            // The comparison is numeric by component: "1.0.5" and "1.1" fail, "1.0.4" and "1.0.3"
            // pass; System.Version.Parse throws on a malformed string.
            if (System.Version.Parse(saveVersion) > System.Version.Parse("1.0.4"))
            {
                Debug.LogFormat("Invalid save version {0}, path = {1}", saveVersion, path);
                VerifyGameSaveDocFailed();
                return;
            }

            done = true;
            progress = 1.0f;
        }

        void VerifyGameSaveDocFailed()
        {
            MessageBoxManager.MessageBoxArgs args = new MessageBoxManager.MessageBoxArgs();
            args.titleText = "版本错误";
            args.messageText = "游戏低版本不能使用高版本存档！";
            args.yesText = "确定";
            args.resultCallback = OnMessageBox;

            MessageBoxManager.Instance.Open(messageBoxName, args);
        }

        void OnMessageBox(MessageBoxResult result)
        {
            if (result == MessageBoxResult.Yes)
            {
                // Only Yes quits; the box is closed either way.
                UnityEngine.Application.Quit();
            }
            MessageBoxManager.Instance.Close(messageBoxName, true, MessageBoxResult.Quit);
        }

        T TryLoadFromJson<T>(string path)
        {
            if (!File.Exists(path))
            {
                // default(T) is null for reference types such as Version, which StartTask reads as
                // no save.
                return default(T);
            }
            EncryptionService encryptionService = EncryptionService.Instance;
            return SaveHelper.Load<T>(path, encryptionService);
        }
    }
}
