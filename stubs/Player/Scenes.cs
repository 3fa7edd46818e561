// The Player's scenes: for each scene name, a builder that creates the game's objects with the
// field values the scene holds, as the engine would on loading it.
using System;
using System.Collections.Generic;
using Dravetix;
using Dravetix.IdleZombie;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        public const string MessageBoxName = "MessageBox";

        /// <summary>
        /// The scenes' builders; online, the start logs in with GameLogin in place of StartLogin.
        /// </summary>
        public static void Register(bool online = false)
        {
            SceneManager.RegisterScene("Splash", BuildSplash);
            SceneManager.RegisterScene("Start", () => BuildStart(online));
            SceneManager.RegisterScene("MainMenu", BuildMainMenu);
            RegisterLevels();
        }

        private static void BuildSplash()
        {
            Activate(Create<SplashController>("SplashController").gameObject);
        }

        private static void BuildStart(bool online)
        {
            var masterServer = Create<MasterServer>("MasterServer");
            var menus = Create<ChangeMenuTaskController>("ChangeMenuTaskController", c => c.actions = new List<ChangeMenuTaskController.Action>
            {
                new ChangeMenuTaskController.Action { duration = 0.5f, menuStateName = "Loading" },
                new ChangeMenuTaskController.Action { duration = 0.5f, menuStateName = ScreenStates.MainMenu },
            });
            var workers = new List<Component>
            {
                Create<VerifyGameDoc>("VerifyGameDoc", c => c.messageBoxName = MessageBoxName),
                Create<VerifyGameVersionTask>("VerifyGameVersionTask", c => c.messageBoxName = MessageBoxName),
                Create<DownloadConfigTask>("DownloadConfigTask"),
                Create<CheckPatchTask>("CheckPatchTask", c =>
                {
                    c.bundleUri = "AssetBundles";
                    c.messageBoxName = MessageBoxName;
                    c.enableDebug = true;
                }),
                Create<DataPreloadTask>("DataPreloadTask", c =>
                {
                    c.messageBoxName = MessageBoxName;
                    c.dataList = new List<DataPreloadTask.DataItem>();
                    c.languageData = new List<DataPreloadTask.DataItem>();
                }),
                Create<DummyTask>("DummyTask", c =>
                {
                    c.stepNumber = 4;
                    c.duration = 1;
                }),
                online ? Create<GameLogin>("GameLogin", c => c.messageBoxName = MessageBoxName)
                    : (Component)Create<StartLogin>("StartLogin", c => c.messageBoxNameYesNo = MessageBoxName),
                Create<ChangeMenuTask>("ChangeMenuTask_Loading", c => c.owner = menus),
                Create<ChangeMenuTask>("ChangeMenuTask_MainMenu", c => c.owner = menus),
                Create<SceneLoadingTask>("SceneLoadingTask", c =>
                {
                    c.sceneName = "MainMenu";
                    c.enableDebug = true;
                }),
            };
            var startup = Create<StartupController>("StartupController", c => c.configs = workers.ConvertAll(w => new StartupController.TaskConfig { worker = w.gameObject }));

            // SceneLoadingTask starts the tutorial before the main scene loads: the manager is in the
            // first scene and stays (DontDestroyOnLoad).
            var tutorial = CreateTutorialManager();
            Activate(masterServer.gameObject, menus.gameObject, tutorial.gameObject);
            foreach (var worker in workers)
            {
                Activate(worker.gameObject);
            }
            Activate(startup.gameObject);
        }

        /// <summary>
        /// The debug panel: a button for each of Tools' grants.
        /// </summary>
        private static GameObject CreateTools()
        {
            var tools = Create<Tools>("Tools");
            Create<Button>("AddWoodButton", b => b.onClick.AddListener(tools.AddWood)).transform.SetParent(tools.transform);
            Create<Button>("AddDiamondButton", b => b.onClick.AddListener(tools.AddDiamond)).transform.SetParent(tools.transform);
            foreach (Transform child in tools.transform)
            {
                child.gameObject.SetActive(true);
            }
            return tools.gameObject;
        }

        /// <summary>
        /// A component on a new, still inactive object of its own, its fields set as the scene
        /// holds them; Awake runs once the object is activated.
        /// </summary>
        public static T Create<T>(string name, Action<T> init = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var component = go.AddComponent<T>();
            init?.Invoke(component);
            return component;
        }

        public static void Activate(params GameObject[] objects)
        {
            foreach (var go in objects)
            {
                go.SetActive(true);
            }
        }
    }
}
