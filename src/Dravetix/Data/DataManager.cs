using Newtonsoft.Json;
using UnityEngine;

namespace Dravetix.Data
{
    /// <summary>
    /// Reads a data file of Resources (plain JSON) as an object.
    /// </summary>
    public class DataManager
    {
        private static DataManager instance;
        public static DataManager Instance => instance ?? (instance = new DataManager());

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
