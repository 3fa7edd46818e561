// Stand-in for the engine's message lookup (not public in the engine): finds Awake, Update and the like by name, any access.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class MessageCache
    {
        private const BindingFlags AnyInstanceMethod = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The instance method of that name and parameter count on the type or its bases, or null.</summary>
        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            if (cache.TryGetValue(key, out MethodInfo known))
            {
                return known;
            }
            MethodInfo found = null;
            for (Type current = type; current != null && found == null; current = current.BaseType)
            {
                foreach (MethodInfo method in current.GetMethods(AnyInstanceMethod))
                {
                    if (method.Name == name && !method.IsGenericMethodDefinition && method.GetParameters().Length == parameterCount)
                    {
                        found = method;
                        break;
                    }
                }
            }
            cache[key] = found;
            return found;
        }
    }
}
