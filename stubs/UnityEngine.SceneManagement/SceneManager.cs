// Stand-in for UnityEngine.SceneManagement's SceneManager: scenes are built by the builders the Player registers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<string> buildOrder = new List<string>();
        private static readonly List<SceneData> loadedScenes = new List<SceneData>();
        private static readonly List<(string name, LoadSceneMode mode)> pendingLoads = new List<(string, LoadSceneMode)>();

        private static SceneData activeScene;
        private static SceneData buildingScene;
        private static SceneData keptScene;

        static SceneManager()
        {
            StartUntitled();
        }

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// Stand-in extra (not in the engine): the builder that makes a scene's objects when the scene
        /// of that name loads (the Player registers one per scene). The registration order gives the
        /// build index. Registrations outlive PlayerLoop.Reset.
        /// </summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!builders.ContainsKey(name))
            {
                buildOrder.Add(name);
            }
            builders[name] = build;
        }

        /// <summary>Loads at the end of this frame: the scene's objects are there the next frame.</summary>
        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (CheckKnown(sceneName))
            {
                pendingLoads.Add((sceneName, mode));
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        /// <summary>Progress goes to 0.9 over two frames and stays there until allowSceneActivation; then the scene is built.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return CheckKnown(sceneName) ? new SceneLoadOperation(sceneName, mode) : null;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            SceneData scene = loadedScenes.Find(item => item.name == sceneName);
            if (scene == null)
            {
                Debug.LogError("Scene to unload is invalid: " + sceneName);
                return null;
            }
            if (loadedScenes.Count == 1)
            {
                Debug.LogError("Unloading the last loaded scene (" + sceneName + ") is not supported.");
                return null;
            }
            return new SceneUnloadOperation(scene);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(activeScene);
        }

        /// <summary>The scene a new object goes to: the one being built, else the active one.</summary>
        internal static SceneData SceneForNewObjects()
        {
            return buildingScene ?? activeScene;
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
            if (Object.IsNullOrDestroyed(gameObject) || gameObject.IsPrefabPart)
            {
                return;
            }
            if (gameObject.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (keptScene == null)
            {
                keptScene = new SceneData("DontDestroyOnLoad", -1) { isLoaded = true };
            }
            gameObject.sceneData = keptScene;
        }

        /// <summary>At the end of a frame: the loads LoadScene asked for.</summary>
        internal static void ProcessPending()
        {
            while (pendingLoads.Count > 0)
            {
                (string name, LoadSceneMode mode) = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                Load(name, mode);
            }
        }

        /// <summary>Builds a scene now. Single mode first destroys the loaded scenes' objects (except DontDestroyOnLoad ones).</summary>
        internal static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData scene in loadedScenes.ToArray())
                {
                    Unload(scene);
                }
            }
            SceneData loading = new SceneData(name, buildOrder.IndexOf(name));
            loadedScenes.Add(loading);
            if (mode == LoadSceneMode.Single || activeScene == null)
            {
                activeScene = loading;
            }

            // The builder makes the objects and sets their fields; their Awake and OnEnable come after, all together.
            buildingScene = loading;
            Lifecycle.suspended = true;
            try
            {
                builders[name]();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            finally
            {
                buildingScene = null;
                Lifecycle.suspended = false;
            }
            loading.isLoaded = true;
            Lifecycle.RefreshAll();
            try
            {
                sceneLoaded?.Invoke(new Scene(loading), mode);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        /// <summary>Destroys a scene's objects and takes it off the loaded list.</summary>
        internal static void Unload(SceneData scene)
        {
            foreach (GameObject root in new Scene(scene).GetRootGameObjects())
            {
                Lifecycle.DestroyNow(root);
            }
            scene.isLoaded = false;
            loadedScenes.Remove(scene);
            if (activeScene == scene)
            {
                activeScene = loadedScenes.Count > 0 ? loadedScenes[0] : null;
            }
        }

        /// <summary>Forgets the loaded scenes and pending loads (registrations stay) and starts again with an empty scene.</summary>
        internal static void Reset()
        {
            pendingLoads.Clear();
            loadedScenes.Clear();
            activeScene = null;
            buildingScene = null;
            keptScene = null;
            StartUntitled();
        }

        private static void StartUntitled()
        {
            // Before the first load there is an empty, untitled scene, as in the engine.
            SceneData untitled = new SceneData("", -1) { isLoaded = true };
            loadedScenes.Add(untitled);
            activeScene = untitled;
        }

        private static bool CheckKnown(string sceneName)
        {
            if (sceneName != null && builders.ContainsKey(sceneName))
            {
                return true;
            }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings (no builder is registered for it).");
            return false;
        }
    }
}
