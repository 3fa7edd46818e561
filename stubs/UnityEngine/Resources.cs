// Stand-in for UnityEngine's Resources: registered prefabs, files under Resources/ as TextAssets, else blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".csv", ".xml" };

        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>
        /// Stand-in extra (not in the engine): makes an asset loadable at a path, as if it sat in a
        /// Resources folder (the Player registers its prefabs this way). Registrations outlive PlayerLoop.Reset.
        /// </summary>
        public static void Register(string path, Object asset)
        {
            registered[Normalize(path)] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>
        /// A registered asset of that path; else a file Resources/path(.json, .txt, ...) next to the
        /// program as a TextAsset; else a blank placeholder named after the path (missing art), or
        /// null for a TextAsset.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = Normalize(path);
            if (registered.TryGetValue(key, out Object asset) && asset)
            {
                Object match = Match(asset, systemTypeInstance);
                if (match != null)
                {
                    return match;
                }
            }

            string cacheKey = systemTypeInstance.FullName + ":" + key;
            if (loaded.TryGetValue(cacheKey, out Object cached) && cached)
            {
                return cached;
            }

            Object result = null;
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                result = LoadFile(key);
            }
            if (result == null)
            {
                result = MakePlaceholder(key, systemTypeInstance);
            }
            if (result != null)
            {
                loaded[cacheKey] = result;
            }
            return result;
        }

        /// <summary>Nothing to free here; the operation is done next frame.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }

        /// <summary>Forgets loaded files and placeholders; registrations stay.</summary>
        internal static void ResetCache()
        {
            loaded.Clear();
        }

        private static Object Match(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(type))
            {
                return prefab.GetComponent(type);
            }
            return null;
        }

        private static TextAsset LoadFile(string key)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (string extension in TextExtensions)
            {
                string file = Path.Combine(folder, key + extension);
                if (File.Exists(file))
                {
                    return new TextAsset(Path.GetFileName(key), File.ReadAllBytes(file));
                }
            }
            return null;
        }

        private static Object MakePlaceholder(string key, Type type)
        {
            string name = Path.GetFileName(key);
            if (type == typeof(GameObject))
            {
                return GameObject.CreatePrefab(name);
            }
            if (type.IsAbstract || type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
            {
                return null;
            }
            Object placeholder;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                placeholder = ScriptableObject.CreateInstance(type);
            }
            else if (type.GetConstructor(Type.EmptyTypes) != null)
            {
                placeholder = (Object)Activator.CreateInstance(type);
            }
            else
            {
                return null;
            }
            if (placeholder != null)
            {
                placeholder.name = name;
            }
            return placeholder;
        }

        private static string Normalize(string path)
        {
            return (path ?? "").Replace('\\', '/').Trim('/');
        }
    }
}
