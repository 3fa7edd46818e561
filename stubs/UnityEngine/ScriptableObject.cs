// Stand-in for UnityEngine's ScriptableObject: a data asset made from code, with Awake and OnEnable on creation.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + type + " couldn't be created.");
                return null;
            }
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.Wake();
            return instance;
        }

        /// <summary>Sends Awake and OnEnable, as the engine does when the asset comes to life.</summary>
        internal void Wake()
        {
            Lifecycle.Send(this, "Awake");
            Lifecycle.Send(this, "OnEnable");
        }
    }
}
