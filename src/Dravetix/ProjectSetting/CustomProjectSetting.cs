/*
 * Gives code one cached CustomProjectSettingConfig asset, loaded from Resources by its name;
 * fullPath is the matching asset path under Assets/Resources.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.ProjectSetting
{
    public static class CustomProjectSetting
    {
        public static readonly string directory = $"Assets/Resources/";
        public static readonly string assetName = "CustomProjectSettingConfig";
        public static readonly string fullPath = directory + assetName + ".asset";

        private static CustomProjectSettingConfig customProjectSettingConfig;

        public static CustomProjectSettingConfig CustomProjectSettingConfig
        {
            get
            {
                if (customProjectSettingConfig == null)
                {
                    // Loaded by asset name relative to a Resources folder; the load is retried on
                    // each access while no asset is found.
                    customProjectSettingConfig = Resources.Load<CustomProjectSettingConfig>(assetName);
                }
                return customProjectSettingConfig;
            }
        }
    }

    [CreateAssetMenu(fileName = nameof(CustomProjectSettingConfig), menuName = "Custom ProjectSettingConfig")]
    public class CustomProjectSettingConfig : ScriptableObject
    {
        /// <summary>
        /// Returns a new empty list on every access.
        /// </summary>
        public List<string> PropertyNames
        {
            get
            {
                return new List<string>();
            }
        }
    }
};
