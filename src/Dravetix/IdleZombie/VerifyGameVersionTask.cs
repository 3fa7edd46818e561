/*
 * Version and clock checks built on MessageBoxManager as an ITask. StartTask only initialises
 * MessageBoxManager and reports the task finished at once. VerifyAppVersion compares the app
 * version with the config's minimum and preferred versions, and the VerifyUtcTime coroutine
 * compares the device clock with time fetched from a web service; their callbacks either finish
 * the task, retry the clock check, open the download page or quit.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Dravetix.IdleZombie
{
    public class VerifyGameVersionTask : MonoBehaviour, ITask
    {
        public string messageBoxName;

        private float progress = 0.0f;
        private bool done;
        public Text hintText = null;

        public float Progress => progress;

        public bool IsDone => done;

        public void StartTask()
        {
            // MessageBoxManager is initialised here, so tasks that open dialogs after this one can
            // use it.
            MessageBoxManager.Instance.Initalize();

            progress = 1.0f;
            done = true;
        }

        void VerifyAppVersion()
        {
            var config = MasterServer.Instance.currentConfig;
            if (config.offline)
            {
                // An offline config sends the player to NeedOnlineMessage before any version
                // comparison.
                NeedOnlineMessage();
                return;
            }

            var appVersion = Application.version;
            var minVersion = config.minVersion;
            var preferVersion = config.preferVersion;

            // Versions are compared as text with string.CompareTo, character by character, so
            // "1.2.0" sorts before "1.3.0".
            if (appVersion.CompareTo(preferVersion) < 0)
            {
                // Below the preferred version, versions under minVersion get the forced path and
                // the rest the suggested one.
                if (appVersion.CompareTo(minVersion) < 0)
                {
                    // Force upgrade
                    ForceUpgradeVersion();
                }
                else
                {
                    // Suggest upgrade
                    SuggestUpgradeVersion();
                }
            }
            else
            {
                // Skip
                done = true;
                progress = 1.0f;
                return;
            }
        }

        IEnumerator VerifyUtcTime()
        {
            UnityWebRequest www = UnityWebRequest.Get("https://www.hko.gov.hk/cgi-bin/gts/time5a.pr?a=1");
            yield return www.SendWebRequest();
            // All three error signals must be clear before the body is read.
            if (string.IsNullOrEmpty(www.error) && !www.isNetworkError && !www.isHttpError)
            {
                // Format: utc+8 1531114430123
                string ticks = www.downloadHandler.text.Substring(2);
                if (long.TryParse(ticks, out long lticks))
                {
                    // Check time diff
                    DateTime startTime = new DateTime(1970, 1, 1);
                    startTime = startTime.AddMilliseconds(lticks);
                    DateTime now = DateTime.UtcNow;
                    Debug.Log(startTime.ToString());
                    TimeSpan diff = now - startTime;
                    // The device clock may differ from the fetched time by up to 10 minutes either
                    // way: a gap of 9 minutes finishes the task, 12 minutes goes to
                    // AsyncTimeError.
                    if ((diff.TotalMinutes > 10) || (diff.TotalMinutes < -10))
                    {
                        // Time error
                        AsyncTimeError();
                    }
                    else
                    {
                        progress = 1.0f;
                        done = true;
                    }
                    yield break;
                }
                else
                {
                    Debug.Log("Get ticks error " + ticks);
                }
            }

            // On a failed request or unparsable reply the error is logged and the task stays
            // unfinished; RetryUpdateTime restarts the check.
            Debug.Log(www.error);
        }

        void RetryUpdateTime(MessageBoxResult result)
        {
            if (result == MessageBoxResult.Yes)
            {
                // Yes restarts the clock check; any other result quits.
                StartCoroutine(VerifyUtcTime());
            }
            else
            {
                UnityEngine.Application.Quit();
            }
        }

        void AsyncTimeError()
        {
        }

        void OnAsyncTime(MessageBoxResult result)
        {
            UnityEngine.Application.Quit();
        }

        void SuggestUpgradeVersion()
        {
        }

        void ForceUpgradeVersion()
        {
        }

        void OnSuggestUpgradeCallback(MessageBoxResult result)
        {
            // Yes goes through OnForceUpgradeVersion with its default argument; any other result
            // finishes the task.
            if (result == MessageBoxResult.Yes)
            {
                //进入更新流程
                OnForceUpgradeVersion();
            }
            else
            {
                //进入游戏
                done = true;
                progress = 1.0f;
            }
        }

        float lastClickTime;

        void OnForceUpgradeVersion(MessageBoxResult result = MessageBoxResult.Yes)
        {
            // Calls less than 3 seconds apart are ignored; lastClickTime starts at 0, so a call in
            // the first 3 seconds of play also returns early.
            if (((Time.time - lastClickTime) < 3.0F))
            {
                return;
            }
            lastClickTime = Time.time;
            UnityEngine.Application.OpenURL("https://downloads.example/android/game.apk");
            // After the download page opens, ForceUpgradeVersion runs again.
            ForceUpgradeVersion();
        }

        void NeedOnlineMessage()
        {
        }

        void OnNeedOnlineCallback(MessageBoxResult result)
        {
            // Yes quits; the box is closed either way.
            if (result == MessageBoxResult.Yes)
            {
                UnityEngine.Application.Quit();
            }
            MessageBoxManager.Instance.Close(messageBoxName, true, MessageBoxResult.Quit);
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
            // Only Yes quits; other results just close the box.
            if (result == MessageBoxResult.Yes)
            {
                UnityEngine.Application.Quit();
            }
            MessageBoxManager.Instance.Close(messageBoxName, true, MessageBoxResult.Quit);
        }
    }
}
