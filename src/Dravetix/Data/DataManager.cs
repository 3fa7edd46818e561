using Newtonsoft.Json;
using UnityEngine;

namespace Dravetix.Data
{
    /// <summary>
    /// Reads a data file of Resources (plain JSON) as an object.
    /// </summary>
    public class DataManager
    {
        public static DataManager Instance { get { return Nested.instance; } }

        /// <summary>
        /// Returns default(T) when there is no such file.
        /// </summary>
        public T Load<T>(string path)
        {
            var asset = Resources.Load<TextAsset>(path);
            if (asset == null || string.IsNullOrEmpty(asset.text))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(asset.text, GameDataJson.Settings);
        }

        class Nested
        {
            internal static readonly DataManager instance = new DataManager();
        }
    }

    /// <summary>
    /// How the data files are read: enums by name, missing members ignored.
    /// </summary>
    public static class GameDataJson
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new Newtonsoft.Json.Converters.StringEnumConverter() },
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };
    }
}
