// Stand-in for the engine's object bookkeeping (not public in the engine): live objects, their messages, and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private sealed class TimedDestroy
        {
            public Object target;
            public double due;
        }

        /// <summary>Scene objects (never prefabs), in the order they came to be.</summary>
        private static readonly List<GameObject> liveObjects = new List<GameObject>();

        /// <summary>The components of the scene objects, in the order they were added: the order of Update.</summary>
        private static readonly List<Component> liveComponents = new List<Component>();

        private static readonly List<Component> startQueue = new List<Component>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<TimedDestroy> timedDestroys = new List<TimedDestroy>();
        private static readonly HashSet<GameObject> registered = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);

        /// <summary>While a scene's builder runs, objects get no messages; they get them all once it is built.</summary>
        internal static bool suspended;

        internal static void Register(GameObject gameObject)
        {
            if (registered.Add(gameObject))
            {
                liveObjects.Add(gameObject);
                liveComponents.AddRange(gameObject.components);
            }
        }

        /// <summary>Puts a hierarchy into the scene bookkeeping, or takes it out (when it becomes part of a prefab).</summary>
        internal static void SetRegistered(GameObject top, bool value)
        {
            foreach (GameObject item in GameObject.Hierarchy(top).ToArray())
            {
                if (value)
                {
                    Register(item);
                }
                else if (registered.Remove(item))
                {
                    liveObjects.Remove(item);
                    liveComponents.RemoveAll(component => ReferenceEquals(component.gameObject, item));
                    startQueue.RemoveAll(component => ReferenceEquals(component.gameObject, item));
                }
            }
        }

        internal static void ComponentAdded(Component component)
        {
            if (registered.Contains(component.gameObject))
            {
                liveComponents.Add(component);
                RefreshComponent(component);
            }
        }

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            foreach (GameObject gameObject in liveObjects.ToArray())
            {
                if (!gameObject.isDestroyed)
                {
                    yield return gameObject;
                }
            }
        }

        /// <summary>Objects and components of that type on active scene objects, in creation order.</summary>
        internal static IEnumerable<Object> FindActiveObjects(Type type)
        {
            foreach (GameObject gameObject in LiveGameObjects())
            {
                if (!gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(gameObject))
                {
                    yield return gameObject;
                }
                foreach (Component component in gameObject.components.ToArray())
                {
                    if (!component.isDestroyed && type.IsInstanceOfType(component))
                    {
                        yield return component;
                    }
                }
            }
        }

        /// <summary>Brings the messages of a hierarchy up to date with its active state: Awake, OnEnable, OnDisable.</summary>
        internal static void Refresh(GameObject top)
        {
            if (!registered.Contains(top) || suspended)
            {
                return;
            }
            foreach (GameObject item in GameObject.Hierarchy(top))
            {
                foreach (Component component in item.components.ToArray())
                {
                    RefreshComponent(component);
                }
            }
        }

        /// <summary>
        /// Sends the messages a component is owed: Awake the first time its object is active, OnEnable
        /// when it becomes active and enabled, OnDisable when it stops being so. Its coroutines stop
        /// while its object is inactive.
        /// </summary>
        internal static void RefreshComponent(Component component)
        {
            GameObject owner = component.gameObject;
            if (component.isDestroyed || owner == null || !registered.Contains(owner) || suspended)
            {
                return;
            }
            if (!component.awoken && owner.activeInHierarchy)
            {
                component.awoken = true;
                Send(component, "Awake");
            }
            bool shouldRun = !component.isDestroyed && owner.activeInHierarchy && (!(component is Behaviour behaviour) || behaviour.enabled);
            if (shouldRun && !component.enableSent)
            {
                component.enableSent = true;
                if (!component.started && !component.startQueued)
                {
                    component.startQueued = true;
                    startQueue.Add(component);
                }
                Send(component, "OnEnable");
            }
            else if (!shouldRun && component.enableSent)
            {
                component.enableSent = false;
                Send(component, "OnDisable");
            }
            if (!owner.activeInHierarchy && component is MonoBehaviour script)
            {
                CoroutineRunner.StopAll(script);
            }
        }

        /// <summary>Brings every scene object's messages up to date (after a scene's builder ran), in creation order.</summary>
        internal static void RefreshAll()
        {
            foreach (GameObject gameObject in LiveGameObjects())
            {
                if (gameObject.transform.parent == null)
                {
                    Refresh(gameObject);
                }
            }
        }

        /// <summary>Sends a message to the running (active and enabled) components of one object.</summary>
        internal static void SendToActive(GameObject gameObject, string message)
        {
            foreach (Component component in gameObject.components.ToArray())
            {
                if (component.enableSent && !component.isDestroyed)
                {
                    Send(component, message);
                }
            }
        }

        /// <summary>Sends a message to every running (active and enabled) component, in creation order.</summary>
        internal static void SendToRunning(string message, object[] args)
        {
            foreach (Component component in liveComponents.ToArray())
            {
                if (component.enableSent && !component.isDestroyed)
                {
                    Send(component, message, args);
                }
            }
        }

        /// <summary>Calls the method of that name if the object has one; what it throws is logged.</summary>
        internal static object Send(Object target, string message, params object[] args)
        {
            MethodInfo method = MessageCache.Find(target.GetType(), message, args.Length);
            return method == null ? null : Call(target, method, args.Length == 0 ? null : args);
        }

        internal static object Call(Object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException ?? exception);
                return null;
            }
        }

        /// <summary>Runs Start for the components that are due it (active and enabled, not yet started).</summary>
        internal static void RunStarts()
        {
            if (startQueue.Count == 0)
            {
                return;
            }
            Component[] due = startQueue.ToArray();
            startQueue.Clear();
            foreach (Component component in due)
            {
                component.startQueued = false;
                if (component.isDestroyed || component.started)
                {
                    continue;
                }
                if (!component.enableSent)
                {
                    // Disabled before its Start: it is queued again when it is enabled.
                    continue;
                }
                component.started = true;
                object result = Send(component, "Start");
                if (result is IEnumerator routine && component is MonoBehaviour script)
                {
                    script.StartCoroutine(routine);
                }
            }
        }

        /// <summary>Sends Update, LateUpdate or FixedUpdate to every started, running component.</summary>
        internal static void RunPhase(string message)
        {
            foreach (Component component in liveComponents.ToArray())
            {
                if (component.started && component.enableSent && !component.isDestroyed)
                {
                    Send(component, message);
                }
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            if (Object.IsNullOrDestroyed(target))
            {
                return;
            }
            if (delay > 0f)
            {
                timedDestroys.Add(new TimedDestroy { target = target, due = Time.ScaledSeconds + delay });
            }
            else if (!destroyQueue.Contains(target))
            {
                destroyQueue.Add(target);
            }
        }

        /// <summary>At the end of the frame: destroys what was asked for, and what came due.</summary>
        internal static void ProcessDestroys()
        {
            foreach (TimedDestroy timed in timedDestroys.ToArray())
            {
                if (Time.ScaledSeconds + Time.Tolerance >= timed.due)
                {
                    timedDestroys.Remove(timed);
                    ScheduleDestroy(timed.target, 0f);
                }
            }
            // OnDestroy may ask for more; those go too, in the same frame.
            for (int round = 0; destroyQueue.Count > 0 && round < 100; round++)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object target in batch)
                {
                    DestroyNow(target);
                }
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (Object.IsNullOrDestroyed(target))
            {
                return;
            }
            switch (target)
            {
                case GameObject gameObject:
                    DestroyGameObject(gameObject);
                    break;
                case Transform transform:
                    Debug.LogError("Can't destroy Transform component of '" + transform.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                    break;
                case Component component:
                    DestroyComponent(component);
                    break;
                default:
                    target.isDestroyed = true;
                    break;
            }
        }

        /// <summary>Destroys every scene object (with OnDisable and OnDestroy) and forgets all pending work.</summary>
        internal static void Reset()
        {
            for (int round = 0; liveObjects.Count > 0 && round < 10; round++)
            {
                foreach (GameObject gameObject in liveObjects.ToArray())
                {
                    if (!gameObject.isDestroyed && gameObject.transform.parent == null)
                    {
                        DestroyNow(gameObject);
                    }
                }
                liveObjects.RemoveAll(gameObject => gameObject.isDestroyed);
            }
            liveObjects.Clear();
            liveComponents.Clear();
            registered.Clear();
            startQueue.Clear();
            destroyQueue.Clear();
            timedDestroys.Clear();
            suspended = false;
        }

        private static void DestroyGameObject(GameObject top)
        {
            if (top.IsPrefabPart)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss (" + top.name + ").");
                return;
            }
            GameObject[] hierarchy = GameObject.Hierarchy(top).ToArray();
            foreach (GameObject item in hierarchy)
            {
                foreach (Component component in item.components.ToArray())
                {
                    if (component.enableSent)
                    {
                        component.enableSent = false;
                        Send(component, "OnDisable");
                    }
                }
            }
            foreach (GameObject item in hierarchy)
            {
                foreach (Component component in item.components.ToArray())
                {
                    if (component.awoken && !component.isDestroyed)
                    {
                        Send(component, "OnDestroy");
                    }
                    StopScripts(component);
                }
            }
            Transform parent = top.transform.parent;
            if (parent != null)
            {
                parent.children.Remove(top.transform);
            }
            foreach (GameObject item in hierarchy)
            {
                foreach (Component component in item.components)
                {
                    component.isDestroyed = true;
                }
                item.isDestroyed = true;
                if (registered.Remove(item))
                {
                    liveObjects.Remove(item);
                }
            }
            liveComponents.RemoveAll(component => component.isDestroyed);
        }

        private static void DestroyComponent(Component component)
        {
            if (component.enableSent)
            {
                component.enableSent = false;
                Send(component, "OnDisable");
            }
            if (component.awoken)
            {
                Send(component, "OnDestroy");
            }
            StopScripts(component);
            component.gameObject.components.Remove(component);
            component.isDestroyed = true;
            liveComponents.Remove(component);
        }

        private static void StopScripts(Component component)
        {
            if (component is MonoBehaviour script)
            {
                CoroutineRunner.StopAll(script);
                InvokeScheduler.Cancel(script, null);
            }
        }
    }
}
