using System;
using System.Collections.Generic;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// The binding sources by name: the first part of a binding path that has no data context.
    /// </summary>
    public class BindingManager
    {
        public static BindingManager Instance { get { return Nested.instance; } }

        private readonly Dictionary<string, object> sources = new Dictionary<string, object>();

        /// <summary>
        /// Raised with the name of a source that was added or removed.
        /// </summary>
        public event Action<string> SourceChanged;

        public void AddSource(object source, string name)
        {
            sources[name] = source;
            SourceChanged?.Invoke(name);
        }

        public void RemoveSource(object source)
        {
            foreach (var item in new List<KeyValuePair<string, object>>(sources))
            {
                if (ReferenceEquals(item.Value, source))
                {
                    sources.Remove(item.Key);
                    SourceChanged?.Invoke(item.Key);
                }
            }
        }

        public object GetSource(string name)
        {
            sources.TryGetValue(name, out var source);
            return source;
        }

        class Nested
        {
            internal static readonly BindingManager instance = new BindingManager();
        }
    }

    public static class BindUtility
    {
        public static void AddSource(object source, string name)
        {
            BindingManager.Instance.AddSource(source, name);
        }

        public static void RemoveSource(object source)
        {
            BindingManager.Instance.RemoveSource(source);
        }
    }
}
