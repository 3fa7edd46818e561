// Stand-in for UnityEngine's AsyncOperation: background work that ends at a frame's end; coroutines can wait on it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private static readonly List<AsyncOperation> pending = new List<AsyncOperation>();

        internal float progressValue;
        internal bool done;

        /// <summary>Made by the engine's calls only; it is advanced at the end of each frame.</summary>
        internal AsyncOperation()
        {
            pending.Add(this);
        }

        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            get { return progressValue; }
        }

        public bool allowSceneActivation { get; set; } = true;

        /// <summary>One step of the work, at the end of a frame; the plain operation ends at the first.</summary>
        internal virtual void Tick()
        {
            Complete();
        }

        internal void Complete()
        {
            progressValue = 1f;
            done = true;
        }

        /// <summary>Advances the operations begun before this call (those begun during it wait a frame).</summary>
        internal static void TickAll()
        {
            foreach (AsyncOperation operation in pending.ToArray())
            {
                if (operation.done)
                {
                    continue;
                }
                try
                {
                    operation.Tick();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    operation.Complete();
                }
            }
            pending.RemoveAll(operation => operation.done);
        }

        internal static void Reset()
        {
            pending.Clear();
        }
    }
}
