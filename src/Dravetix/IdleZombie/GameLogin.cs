/*
 * Runs the login step of startup as an ITask: StartTask starts the Login coroutine, which
 * initialises the network, requests inventory, player and state data, and then connects or goes
 * offline. Server replies move a state machine on: connected → version check → login, with account
 * creation and a second login when the account does not exist. A version mismatch opens a dialog,
 * and any failure, timeout or refused connection ends in ChangeToOffline, which starts a local
 * game. Progress follows the state and IsDone turns true once the game is entered online or
 * offline. Event handlers are attached in Start and detached in OnDestroy, and the server list
 * fields are exposed to data binding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dravetix.LocalServer;
using Dravetix.DataBinding;
using Dravetix.Server;

namespace Dravetix.IdleZombie
{
    public class GameLogin : BindableMonoBehaviour, ITask
    {

        public int clientVersion = 1;
        public float chooseServerTime = 2.0f;
        public List<string> serverList;
        public GameObject store;
        public SceneLoadingTask loadingTask;
        /// <summary>
        /// Name passed to MessageBoxManager when opening and closing the version dialog; Open and
        /// Close must use the same name.
        /// </summary>
        public string messageBoxName = "MessageBoxYesNoPanel";

        /// <summary>
        /// Holds the running ten-second timer, or null when none is running; StopTimeout uses it to
        /// cancel the timer.
        /// </summary>
        private IEnumerator timeoutTask = null;
        private int serverIndex;
        private bool enableServerList = false;

        enum State
        {
            ChooseServer,
            ConnectToServer,
            CheckVersion,
            TryLogin,
            CreateAccount,
            EnterGame,
        }

        State CurrentState
        {
            get => currentState;
            set
            {
                currentState = value;
                // Progress is the state index over StateCount: CheckVersion gives 2/6 ≈ 0.33 and
                // EnterGame 5/6 ≈ 0.83, so entering the game alone does not make Progress reach 1.
                progress = (int)currentState / (float)StateCount;
            }
        }

        // Binding Property
        public int ServerIndex
        {
            get => serverIndex;
            set
            {
                SetProperty(ref serverIndex, value);
                // The chosen index is written to PlayerPrefs each time it is set, so it survives
                // restarts.
                PlayerPrefs.SetInt("DravoRo.ServerIndex", serverIndex);
            }
        }

        // Binding Property
        public List<string> ServerList
        {
            get => serverList;
            set => SetProperty(ref serverList, value);
        }

        // Binding Property
        public bool EnableServerList
        {
            get => enableServerList;
            set => SetProperty(ref enableServerList, value);
        }


        private static readonly ILogger logger = new UnityLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        private State currentState;
        private float progress = 0.0f;
        private bool done = false;

        /// <summary>
        /// Must equal the number of State members, or Progress stops matching the states.
        /// </summary>
        private const int StateCount = 6;

        private const float NetworkTimeout = 10.0f;

        public float Progress
        {
            get => progress;
        }

        public bool IsDone
        {
            get => done;
        }

        // Start is called before the first frame update
        void Start()
        {
            ClientNetworkService.Instance.ReplyLoginEvent += Instance_ReplyLoginEvent;
            ClientNetworkService.Instance.ReplyCreateAccountEvent += Instance_ReplyCreateAccountEvent;
            ClientNetworkService.Instance.ReplyGetServerVersionEvent += Instance_ReplyGetServerVersionEvent;

            ConnectionController.Instance.ConnectionTimeout += OnConnectionTimeout;
            ConnectionController.Instance.Connected += OnConnected;

            // Registering under "GameLogin" lets bindings find ServerIndex, ServerList and
            // EnableServerList; OnDestroy removes it again.
            BindingManager.Instance.AddSource(this, "GameLogin");
            EnableServerList = false;
        }

        void OnDestroy()
        {
            var bindingManager = BindingManager.Instance;
            if (bindingManager != null)
            {
                bindingManager.RemoveSource(this);
            }
            ClientNetworkService.Instance.ReplyLoginEvent -= Instance_ReplyLoginEvent;
            ClientNetworkService.Instance.ReplyCreateAccountEvent -= Instance_ReplyCreateAccountEvent;
            ClientNetworkService.Instance.ReplyGetServerVersionEvent -= Instance_ReplyGetServerVersionEvent;

            // ConnectionController may already be gone during shutdown, hence the null check
            // before detaching.
            if (ConnectionController.Instance != null)
            {
                ConnectionController.Instance.ConnectionTimeout -= OnConnectionTimeout;
                ConnectionController.Instance.Connected -= OnConnected;
            }
        }

        void ChangeToOffline()
        {
            // Other wise, we are just a offline client
            StopTimeout();
            CurrentState = State.EnterGame;
            LocalServerService.Instance.BeginGame();
            // Network is disabled before disconnecting, and done is set last, after the local game
            // has begun.
            ConnectionController.Instance.DisableNetwork = true;
            ConnectionController.Instance.Disconnect();
            done = true;
        }

        void OnNetworkTimeout()
        {
            logger.Info("Network Timeout");
            ChangeToOffline();
        }

        void OnConnectionTimeout()
        {
            logger.Info("Connection Timeout");
            ChangeToOffline();
        }

        void OnConnected()
        {
            // Try login
            CurrentState = State.CheckVersion;
            ClientNetworkService.Instance.ServerService.GetServerVersion();

            // Ten seconds after this, the client goes offline unless StopTimeout runs first: a
            // successful login, the version dialog or going offline stops it.
            StartTimeout(() =>
            {
                OnNetworkTimeout();
            });
        }

        void Instance_ReplyLoginEvent(LoginResult result, LoginReplyMessage message)
        {
            if (result == LoginResult.AccountNotExist)
            {
                // Create a new account
                var deviceID = SystemInfo.deviceUniqueIdentifier;
                Debug.LogFormat("Create new account {0}", deviceID);
                CurrentState = State.CreateAccount;
                // The device's unique identifier becomes the new account's ID;
                // Instance_ReplyCreateAccountEvent then logs in again.
                ClientNetworkService.Instance.ServerService.CreateAccount(new AccountArgs { deviceID = deviceID });
                return;
            }
            if (result != LoginResult.Success)
            {
                Debug.LogFormat("Login failed {0}", result);
                ChangeToOffline();
                return;
            }

            // Inform Server update platform info
            var platformInfo = new PlatformInfo();
            // Any platform other than iPhone is reported as Android.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                platformInfo.devicePlatform = DevicePlatform.IOS;
            }
            else
            {
                platformInfo.devicePlatform = DevicePlatform.Android;
            }
            ClientNetworkService.Instance.ServerService.SetPlatformInfo(platformInfo);

            CurrentState = State.EnterGame;
            // The timer started in OnConnected is cancelled only after a successful login.
            StopTimeout();
            done = true;
        }

        void Instance_ReplyCreateAccountEvent(AccountResult result)
        {
            if (result != AccountResult.Success)
            {
                Debug.LogFormat("Create account failed {0}", result);
                ChangeToOffline();
                return;
            }
            CurrentState = State.TryLogin;
            // After the account is created the login is retried; the ten-second timer from
            // OnConnected keeps running through both steps.
            ConnectionController.Instance.SessionController.Login();
        }

        void Instance_ReplyGetTriggerTutorialStateEvent(uint state)
        {
            // Changes which scene loadingTask will load, then marks the task finished with full
            // progress.
            loadingTask.sceneName = "MainMenu";

            done = true;
            progress = 1.0f;
        }

        void Instance_ReplyGetServerVersionEvent(int serverVersion)
        {
            if (clientVersion != serverVersion)
            {
                // The timer is stopped before the dialog opens, so the player can take as long as
                // needed to answer.
                StopTimeout();
                MessageBoxManager.MessageBoxArgs args = new MessageBoxManager.MessageBoxArgs();
                args.titleText = "版本更新提示";
                args.messageText = "请更新游戏到最新版本";
                args.noText = "退出游戏";
                args.yesText = "离线模式";
                args.resultCallback = OnMessageBox;
                
                MessageBoxManager.Instance.Open(messageBoxName, args);
            }
            else
            {
                CurrentState = State.TryLogin;
                ConnectionController.Instance.SessionController.Login();
            }
        }

        void OnMessageBox(MessageBoxResult result)
        {
            if (result == MessageBoxResult.No)
            {
                // No is labelled as the quit button in Instance_ReplyGetServerVersionEvent; any
                // other result goes offline.
                UnityEngine.Application.Quit();
            }
            else
            {
                ChangeToOffline();
            }
            // The box is closed after either choice.
            MessageBoxManager.Instance.Close(messageBoxName, true, MessageBoxResult.Quit);
        }

        public void StartTask()
        {
            // The store object is turned on if it is set.
            if (store)
            {
                store.SetActive(true);
            }
            StartCoroutine(Login());
        }

        IEnumerator Login()
        {
            var config = MasterServer.Instance.currentConfig;
            // Connect to Server
            CurrentState = State.ConnectToServer;
            string ip = config.gameServer;
            int port = config.gameServerPort;

            // Without enableGameServer, Init is called with no address, and the end of the
            // coroutine then goes offline.
            if (config.enableGameServer)
            {
                NetworkCore.Instance.Init(ip, port);
            }
            else
            {
                NetworkCore.Instance.Init();
            }
            // Each yield spreads one step over its own frame.
            yield return null;

            // Load Meta Data
            GlobalManager metadata = GlobalManager.Instance;
            yield return null;

            // Begin to load data
            IServerService Server = ClientService.Instance.ServerService;
            // These three requests are sent in order, one per frame, before any connection
            // attempt.
            Server.GetInventoryData();
            yield return null;
            Server.GetPlayerData();
            yield return null;
            Server.GetStateData();
            yield return null;


            if (config.enableGameServer)
            {
                // Try Connecting
                var connected = ConnectionController.Instance.Connect();
                // A false return from Connect goes offline at once; a true one waits for
                // OnConnected or OnConnectionTimeout.
                if (!connected)
                {
                    ChangeToOffline();
                }
            }
            else
            {
                // Go Offline
                ChangeToOffline();
            }
        }

        void StartTimeout(Action action)
        {
            logger.Info("StartTimeout");
            // An already running timer is only logged; the new one still replaces the stored
            // reference.
            if (timeoutTask != null)
            {
                logger.Error("Task is already started");
            }
            // The action runs NetworkTimeout (10) seconds later unless StopTimeout cancels it
            // first.
            timeoutTask = TimeService.Instance.CreateScheduledAction(action, TimeSpan.FromSeconds(NetworkTimeout));
            TimeService.Instance.StartTask(timeoutTask);
        }

        void StopTimeout()
        {
            logger.Info("StopTimeout");
            if (timeoutTask != null)
            {
                TimeService.Instance.StopTask(timeoutTask);
                // Clearing the field lets StartTimeout start a new timer without an error log.
                timeoutTask = null;
            }
        }
    }
}
