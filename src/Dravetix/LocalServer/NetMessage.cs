using System;
using System.Collections.Generic;
using Dravetix.DataBinding;
using Lidgren.Network;

namespace Dravetix.LocalServer
{
    /// <summary>
    /// A message the server pushes. Deserialize updates the object in place: only the values that
    /// changed raise PropertyChanged, so the client can keep one object and follow it.
    /// </summary>
    public abstract class NetMessage : BindableObject
    {
        public abstract void Serialize(NetBuffer buffer);

        public abstract void Deserialize(NetBuffer buffer);
    }

    /// <summary>
    /// Reading and writing of the pieces messages share.
    /// </summary>
    internal static class NetMessageUtility
    {
        public static void WriteDateTime(NetBuffer buffer, DateTime time)
        {
            buffer.Write(time.Ticks);
        }

        public static DateTime ReadDateTime(NetBuffer buffer)
        {
            return new DateTime(buffer.ReadInt64());
        }

        public static void WriteKey(NetBuffer buffer, long key)
        {
            buffer.Write(key);
        }

        public static void WriteKey(NetBuffer buffer, int key)
        {
            buffer.Write(key);
        }

        public static void WriteKey(NetBuffer buffer, string key)
        {
            buffer.Write(key);
        }

        public static void WriteDictionary<TKey, TValue>(NetBuffer buffer, ObservableDictionary<TKey, TValue> items, Action<NetBuffer, TKey> writeKey)
            where TValue : NetMessage
        {
            buffer.Write(items.Count);
            foreach (var kv in items)
            {
                writeKey(buffer, kv.Key);
                kv.Value.Serialize(buffer);
            }
        }

        /// <summary>
        /// Brings the dictionary to the pushed entries: entries already there are updated in
        /// place, then the ones the push lacks are removed, then the new ones are added, each
        /// fully read before its Add is raised. Removing before adding lets a listener that keys
        /// its own table otherwise (floors by position) replace an entry cleanly.
        /// </summary>
        public static void ReadDictionary<TKey, TValue>(NetBuffer buffer, ObservableDictionary<TKey, TValue> items, Func<NetBuffer, TKey> readKey)
            where TValue : NetMessage, new()
        {
            int count = buffer.ReadInt32();
            var pushed = new HashSet<TKey>();
            var added = new List<KeyValuePair<TKey, TValue>>();
            for (int i = 0; i < count; i++)
            {
                TKey key = readKey(buffer);
                pushed.Add(key);
                if (items.TryGetValue(key, out var item))
                {
                    item.Deserialize(buffer);
                }
                else
                {
                    item = new TValue();
                    item.Deserialize(buffer);
                    added.Add(new KeyValuePair<TKey, TValue>(key, item));
                }
            }

            var removed = new List<TKey>();
            foreach (var key in items.Keys)
            {
                if (!pushed.Contains(key))
                {
                    removed.Add(key);
                }
            }
            foreach (var key in removed)
            {
                items.Remove(key);
            }
            foreach (var kv in added)
            {
                items.Add(kv.Key, kv.Value);
            }
        }
    }
}
