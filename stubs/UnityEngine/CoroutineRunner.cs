// Stand-in for the engine's coroutine scheduler (not public in the engine): steps each coroutine when what it waits on is over.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class CoroutineRunner
    {
        internal enum WaitKind
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            OtherCoroutine,
            Operation
        }

        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null.");
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine);
            running.Add(coroutine);
            // The first step runs at once, up to the first yield.
            Advance(coroutine);
            return coroutine;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine coroutine)
        {
            if (coroutine != null && coroutine.owner == owner)
            {
                Finish(coroutine);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in running)
            {
                if (ReferenceEquals(coroutine.owner, owner))
                {
                    Finish(coroutine);
                }
            }
        }

        /// <summary>After Update: resumes what waited for a frame, for time, or for another coroutine or operation.</summary>
        internal static void RunUpdatePhase()
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                if (coroutine.finished || coroutine.waitKind == WaitKind.EndOfFrame || coroutine.waitFrame >= Time.FrameNumber)
                {
                    continue;
                }
                if (IsReady(coroutine))
                {
                    Advance(coroutine);
                }
            }
            running.RemoveAll(coroutine => coroutine.finished);
        }

        /// <summary>After LateUpdate: resumes what waited for the end of the frame.</summary>
        internal static void RunEndOfFramePhase()
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                if (!coroutine.finished && coroutine.waitKind == WaitKind.EndOfFrame)
                {
                    Advance(coroutine);
                }
            }
            running.RemoveAll(coroutine => coroutine.finished);
        }

        internal static void Reset()
        {
            foreach (Coroutine coroutine in running)
            {
                Finish(coroutine);
            }
            running.Clear();
        }

        private static bool IsReady(Coroutine coroutine)
        {
            switch (coroutine.waitKind)
            {
                case WaitKind.Seconds:
                    return Time.ScaledSeconds + Time.Tolerance >= coroutine.waitUntil;
                case WaitKind.OtherCoroutine:
                    return coroutine.waitCoroutine.finished;
                case WaitKind.Operation:
                    return coroutine.waitOperation.isDone;
                default:
                    return true;
            }
        }

        /// <summary>Runs the coroutine to its next wait (or its end).</summary>
        private static void Advance(Coroutine coroutine)
        {
            while (!coroutine.finished)
            {
                if (coroutine.stack.Count == 0)
                {
                    Finish(coroutine);
                    return;
                }
                IEnumerator top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    Finish(coroutine);
                    return;
                }
                if (coroutine.finished)
                {
                    // Stopped from inside its own step.
                    return;
                }
                if (!moved)
                {
                    // A nested routine ended: the one that yielded it goes on at once.
                    coroutine.stack.Pop();
                    continue;
                }
                if (SetWait(coroutine, top.Current))
                {
                    return;
                }
            }
        }

        /// <summary>Records what the yielded value waits on; false if the coroutine goes on at once.</summary>
        private static bool SetWait(Coroutine coroutine, object yielded)
        {
            coroutine.waitFrame = Time.FrameNumber;
            coroutine.waitCoroutine = null;
            coroutine.waitOperation = null;
            switch (yielded)
            {
                case WaitForSeconds seconds:
                    coroutine.waitKind = WaitKind.Seconds;
                    coroutine.waitUntil = Time.ScaledSeconds + seconds.seconds;
                    return true;
                case WaitForEndOfFrame _:
                    coroutine.waitKind = WaitKind.EndOfFrame;
                    return true;
                case Coroutine other:
                    if (other.finished)
                    {
                        return false;
                    }
                    coroutine.waitKind = WaitKind.OtherCoroutine;
                    coroutine.waitCoroutine = other;
                    return true;
                case AsyncOperation operation:
                    coroutine.waitKind = WaitKind.Operation;
                    coroutine.waitOperation = operation;
                    return true;
                case IEnumerator nested:
                    // A nested routine (or a CustomYieldInstruction) runs in place of its parent until it ends.
                    coroutine.stack.Push(nested);
                    return false;
                default:
                    // null, and anything else: the next frame.
                    coroutine.waitKind = WaitKind.NextFrame;
                    return true;
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.finished = true;
            coroutine.stack.Clear();
        }
    }
}
