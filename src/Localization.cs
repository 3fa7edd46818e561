using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public enum Language
{
    English,
    ZH,
}

/// <summary>
/// The strings of the current language, by key or number, from the table
/// Resources/Localization/&lt;Language&gt;.json.
/// </summary>
public class Localization
{
    public static class StringId
    {
        public const string CurrentLanguage = "CurrentLanguage";
    }

    public static Localization Instance { get { return Nested.instance; } }

    private Dictionary<string, string> table = new Dictionary<string, string>();
    private Language language;

    public event Action LanguageChanged;

    private Localization()
    {
        UpdateDataWithBundle();
    }

    public Language Language
    {
        get => language;
        set
        {
            if (language == value)
            {
                return;
            }
            language = value;
            UpdateDataWithBundle();
            LanguageChanged?.Invoke();
        }
    }

    /// <summary>
    /// Loads the current language's table.
    /// </summary>
    public void UpdateDataWithBundle()
    {
        var asset = Resources.Load<TextAsset>("Localization/" + language);
        table = asset == null
            ? new Dictionary<string, string>()
            : JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text);
    }

    /// <summary>
    /// The string of that key; a key the table lacks comes back as it is, and null as "".
    /// </summary>
    public string Get(string key)
    {
        if (key == null)
        {
            return string.Empty;
        }
        return table.TryGetValue(key, out var value) ? value : key;
    }

    public string Get(int id)
    {
        return Get(id.ToString());
    }

    class Nested
    {
        internal static readonly Localization instance = new Localization();
    }
}
