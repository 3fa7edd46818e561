/*
 * Loads the scene named in sceneName as an ITask. StartTask initialises TutorialManager and starts
 * an async load with activation held back. Update switches activation on and marks the task done
 * once Unity reports 0.9, the point at which a held-back load stops. ActiveTheSceneLoadedJustNow
 * allows activation at any time after the load has started.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dravetix.IdleZombie
{
    public class SceneLoadingTask : MonoBehaviour, ITask
    {
        public bool enableDebug;
        public string sceneName;


        private bool done = false;
        private AsyncOperation async = null;
        
        /// <summary>
        /// A held-back load stops at 0.9, so adding 0.1 lets Progress reach 1.0; 0.45 shows as
        /// 0.55.
        /// </summary>
        public float Progress => done ? 1.0f : Mathf.Clamp01(async.progress + 0.1f);

        public bool IsDone => done;

        void Update()
        {
            // done guards this so activation is switched on only once; done becomes true before
            // the scene actually activates.
            if (async != null && async.progress >= 0.9f && !done)
            {
                if (enableDebug)
                {
                    Debug.LogFormat("Activate scene {0}", sceneName);
                }
                async.allowSceneActivation = true;
                done = true;
            }
        }

        /// <summary>
        /// External call ! DON'T modify.
        /// </summary>
        public void ActiveTheSceneLoadedJustNow()
        {
            if (async == null)
            {
                return;
            }
            async.allowSceneActivation = true;
        }

        public void StartTask()
        {
            TutorialManager.Instance.Init();
            StartCoroutine(LoadScene());
        }

        IEnumerator LoadScene()
        {
            Application.backgroundLoadingPriority = ThreadPriority.High;
            async = SceneManager.LoadSceneAsync(sceneName);
            // Set straight after the load starts, so the scene cannot activate before Update or
            // ActiveTheSceneLoadedJustNow allows it.
            async.allowSceneActivation = false;
            yield return async;
        }
    }
}
