// Stand-in for the engine's Invoke timers (not public in the engine): calls methods by name when their game time comes.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class InvokeScheduler
    {
        private sealed class Entry
        {
            public MonoBehaviour owner;
            public string methodName;
            public double due;
            public float repeatRate;
            public bool cancelled;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            entries.Add(new Entry
            {
                owner = owner,
                methodName = methodName,
                due = Time.ScaledSeconds + time,
                repeatRate = repeatRate
            });
        }

        /// <summary>Cancels the owner's calls of that method, or all its calls if methodName is null.</summary>
        internal static void Cancel(MonoBehaviour owner, string methodName)
        {
            foreach (Entry entry in entries)
            {
                if (ReferenceEquals(entry.owner, owner) && (methodName == null || entry.methodName == methodName))
                {
                    entry.cancelled = true;
                }
            }
        }

        /// <summary>Calls what is due, once each per frame; a repeating call is due again repeatRate later.</summary>
        internal static void Run()
        {
            foreach (Entry entry in entries.ToArray())
            {
                if (entry.cancelled || Time.ScaledSeconds + Time.Tolerance < entry.due)
                {
                    continue;
                }
                if (Object.IsNullOrDestroyed(entry.owner))
                {
                    entry.cancelled = true;
                    continue;
                }
                if (entry.repeatRate > 0f)
                {
                    entry.due += entry.repeatRate;
                }
                else
                {
                    entry.cancelled = true;
                }
                MethodInfo method = MessageCache.Find(entry.owner.GetType(), entry.methodName, 0);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + entry.owner.GetType().Name + "." + entry.methodName + " couldn't be called.");
                    continue;
                }
                Lifecycle.Call(entry.owner, method, null);
            }
            entries.RemoveAll(entry => entry.cancelled);
        }

        internal static void Reset()
        {
            entries.Clear();
        }
    }
}
