// Stand-in for UnityEngine.Object: the base of everything the engine owns, with its "destroyed equals null" rule.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int lastInstanceId;

        private readonly int instanceId;
        private string objectName = "";

        /// <summary>Set once the object is destroyed; from then on it compares equal to null.</summary>
        internal bool isDestroyed;

        public Object()
        {
            instanceId = ++lastInstanceId;
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        /// <summary>
        /// Reading the name of a destroyed object still works in this stub, whereas the engine
        /// throws MissingReferenceException.
        /// </summary>
        internal virtual string GetName()
        {
            return objectName;
        }

        internal virtual void SetName(string value)
        {
            objectName = value ?? "";
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNullOrDestroyed(exists);
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNullOrDestroyed(x);
            bool yNull = IsNullOrDestroyed(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return IsNullOrDestroyed(this);
            }
            return other is Object otherObject && this == otherObject;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static Object Instantiate(Object original)
        {
            return ObjectCopier.Instantiate(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return ObjectCopier.Instantiate(original, parent, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return ObjectCopier.Instantiate(original, null, false, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        /// <summary>Destroys the object at the end of the frame (or t seconds of game time later).</summary>
        public static void Destroy(Object obj, float t)
        {
            Lifecycle.ScheduleDestroy(obj, t);
        }

        public static void Destroy(Object obj)
        {
            Lifecycle.ScheduleDestroy(obj, 0f);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            SceneManagement.SceneManager.KeepOnLoad(target);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object found in Lifecycle.FindActiveObjects(type))
            {
                return found;
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object item in Lifecycle.FindActiveObjects(typeof(T)))
            {
                found.Add((T)item);
            }
            return found.ToArray();
        }

        /// <summary>As the engine does, a member of a destroyed object can't be read.</summary>
        internal void ThrowIfDestroyed()
        {
            if (isDestroyed)
            {
                throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
            }
        }

        internal static bool IsNullOrDestroyed(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.isDestroyed;
        }
    }
}
