using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.LocalServer
{
    /// <summary>
    /// Runs timed work for objects that are not MonoBehaviours: scheduled actions, coroutine tasks
    /// and a tick every second of game time. Created on first use and kept across scenes.
    /// </summary>
    public class TimeService : MonoBehaviour
    {
        private static TimeService instance;

        public static TimeService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<TimeService>();
                    if (instance == null)
                    {
                        var go = new GameObject("TimeService");
                        DontDestroyOnLoad(go);
                        instance = go.AddComponent<TimeService>();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Raised once per second of game time (scaled).
        /// </summary>
        public event Action OnSecondEvent;

        /// <summary>
        /// Raised when the application is paused or quits.
        /// </summary>
        internal event Action ApplicationExiting;

        private readonly Dictionary<IEnumerator, Coroutine> tasks = new Dictionary<IEnumerator, Coroutine>();
        private float secondTimer;

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        void Update()
        {
            ClientService.Instance.DeliverArrivals();
            secondTimer += Time.deltaTime;
            while (secondTimer >= 1f)
            {
                secondTimer -= 1f;
                OnSecondEvent?.Invoke();
            }
        }

        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                ApplicationExiting?.Invoke();
            }
        }

        void OnApplicationQuit()
        {
            ApplicationExiting?.Invoke();
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// A task that waits the delay in real time, then runs the action; start it with
        /// StartTask.
        /// </summary>
        public IEnumerator CreateScheduledAction(Action action, TimeSpan delay)
        {
            return ScheduledAction(action, (float)delay.TotalSeconds);
        }

        public IEnumerator CreateScheduledAction(Action action, float seconds)
        {
            return ScheduledAction(action, seconds);
        }

        /// <summary>
        /// Runs a task as a coroutine of the service; StopTask stops it.
        /// </summary>
        public Coroutine StartTask(IEnumerator task)
        {
            var coroutine = StartCoroutine(RunTask(task));
            tasks[task] = coroutine;
            return coroutine;
        }

        /// <summary>
        /// Stops a task started with StartTask; an unknown or finished task is ignored.
        /// </summary>
        public void StopTask(IEnumerator task)
        {
            if (task == null || !tasks.TryGetValue(task, out var coroutine))
            {
                return;
            }
            tasks.Remove(task);
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }

        private IEnumerator ScheduledAction(Action action, float seconds)
        {
            float elapsed = 0f;
            while (elapsed < seconds)
            {
                yield return null;
                elapsed += Time.unscaledDeltaTime;
            }
            action?.Invoke();
        }

        /// <summary>
        /// Steps the task itself, so stopping this coroutine stops the task, and forgets the task
        /// once it has ended.
        /// </summary>
        private IEnumerator RunTask(IEnumerator task)
        {
            while (task.MoveNext())
            {
                yield return task.Current;
            }
            tasks.Remove(task);
        }
    }
}
