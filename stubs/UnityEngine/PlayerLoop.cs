// Stand-in extra (not in the engine): the frame loop the engine runs by itself; the Player and the tests drive it.
using System;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        /// <summary>Set by Application.Quit; Run stops when it is set.</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>Raised each frame after FixedUpdate (where the engine steps its physics and sends trigger messages).</summary>
        public static event Action AfterFixedUpdate;

        /// <summary>
        /// Runs one frame: Start where due, FixedUpdate (unless time is stopped), Update, coroutines and
        /// Invoke calls, LateUpdate, end-of-frame coroutines, the destroys of the frame, scene loads,
        /// asynchronous operations; then time moves on 1/60 s.
        /// </summary>
        public static void Frame()
        {
            Time.BeginFrame();
            Lifecycle.RunStarts();
            if (Time.timeScale > 0f)
            {
                Lifecycle.RunPhase("FixedUpdate");
                Raise(AfterFixedUpdate);
            }
            Lifecycle.RunStarts();
            Lifecycle.RunPhase("Update");
            CoroutineRunner.RunUpdatePhase();
            InvokeScheduler.Run();
            Raise(Unity.Entities.World.UpdateDefaultWorld);
            Lifecycle.RunStarts();
            Lifecycle.RunPhase("LateUpdate");
            CoroutineRunner.RunEndOfFramePhase();
            Lifecycle.ProcessDestroys();
            SceneManagement.SceneManager.ProcessPending();
            AsyncOperation.TickAll();
            Time.EndFrame();
        }

        /// <summary>Runs frames for that many seconds (at 1/60 s a frame, whatever the time scale), or until quit.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Time.Step - 1e-6);
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Frame();
            }
        }

        /// <summary>Lets seconds pass with the application in the background: the real time moves on, no frame runs.</summary>
        public static void RunInBackground(float seconds)
        {
            Time.PassInBackground(seconds);
        }

        /// <summary>
        /// Starts again from nothing: destroys every scene object, drops coroutines, Invoke calls and
        /// pending loads and touches, sets time to 0, clears the quit flag and the PlayerPrefs and Resources caches.
        /// Scene builders, registered resources and prefabs stay.
        /// </summary>
        public static void Reset()
        {
            Lifecycle.Reset();
            CoroutineRunner.Reset();
            InvokeScheduler.Reset();
            AsyncOperation.Reset();
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            Random.Reset();
            PlayerPrefs.ResetCache();
            Resources.ResetCache();
            Shader.ResetGlobals();
            Application.Reset();
            Screen.Reset();
            Input.SetTouches();
            QuitRequested = false;
        }

        /// <summary>
        /// Sends every running script a message the engine sends when the application pauses,
        /// resumes or quits: OnApplicationPause(bool), OnApplicationQuit.
        /// </summary>
        public static void SendApplicationMessage(string message, params object[] args)
        {
            Lifecycle.SendToRunning(message, args);
        }

        internal static void RequestQuit()
        {
            QuitRequested = true;
        }

        private static void Raise(Action hook)
        {
            if (hook == null)
            {
                return;
            }
            try
            {
                hook();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }
    }
}
