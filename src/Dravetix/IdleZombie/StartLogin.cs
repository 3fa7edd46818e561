/*
 * Starts an offline session as an ITask: the LoadingAsync coroutine initialises the network,
 * requests inventory, player and state data one frame apart, and then asks the local server to
 * begin the game. If BeginGame throws, the exception is logged and a one-button dialog is shown
 * whose answer quits the application. Progress is 0 until BeginGame succeeds, then 1.
 */
using System;
using System.Collections;
using Dravetix.LocalServer;
using Dravetix.DataBinding;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class StartLogin : BindableMonoBehaviour, ITask
    {

        /// <summary>
        /// Name of the dialog used by BeginGameError.
        /// </summary>
        public string messageBoxNameYesNo = null;

        private bool done = false;
        private float progress = 0.0f;

        public float Progress => progress;

        public bool IsDone => done;

        // Use this for initialization
        void Start()
        {
        }

        void OnDestroy()
        {
        }

        public void StartTask()
        {
            StartCoroutine(LoadingAsync());
        }

        IEnumerator LoadingAsync()
        {
            // Connect to Server
            NetworkCore.Instance.Init();
            yield return null;

            // Load Meta Data
            GlobalManager metadata = GlobalManager.Instance;
            yield return null;

            // Begin to load data
            IServerService Server = ClientService.Instance.ServerService;
            Server.GetInventoryData();
            yield return null;
            Server.GetPlayerData();
            yield return null;
            Server.GetStateData();
            yield return null;

            try
            {
                // done and progress are set only if BeginGame returns without throwing; after a
                // failure the task never finishes.
                LocalServerService.Instance.BeginGame();
                done = true;
                progress = 1.0f;
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                BeginGameError();
            }
        }

        void BeginGameError()
        {
            var localization = global::Localization.Instance;

            MessageBoxManager.MessageBoxArgs args = new MessageBoxManager.MessageBoxArgs();
            // Title, message and button come from localization entries 136, 137 and 138.
            args.titleText = localization.Get(136);
            args.messageText = localization.Get(137);
            args.yesText = localization.Get(138);
            args.noText = localization.Get(138);
            // Only the yes button is shown, and ConfirmExitGame quits whatever the result.
            args.onlyYesButton = true;
            args.resultCallback = ConfirmExitGame;

            MessageBoxManager.Instance.Open(messageBoxNameYesNo, args);
        }

        void ConfirmExitGame(MessageBoxResult result)
        {
            UnityEngine.Application.Quit();
        }
    }
}
