/*
 * Keeps the languages array as the cycling order and finds each language's position through a
 * dictionary built in Awake, so GetNextLanguage can step forward or back from Localization's
 * current language with wraparound.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanguageController : MonoBehaviour
{
    public Language[] languages;

    private Dictionary<Language, int> indexDictionary;

    private static LanguageController instance;

    public static LanguageController Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(LanguageController)) as LanguageController;
                if (!instance)
                {
                    Debug.Log("Can not find LanguageController instance");
                }
            }
            return instance;
        }
    }
    
	void Awake()
	{
		instance = this;

        indexDictionary = new Dictionary<Language, int>();
        for(int i=0;i<languages.Length;++i)
        {
            // Add throws if a language appears twice in the array.
            indexDictionary.Add(languages[i], i);
        }

        var l = Localization.Instance;
    }

	private void OnDisable()
	{
		instance = null;
	}

    public Language GetNextLanguage(int indexOffset)
    {
        indexDictionary.TryGetValue(Localization.Instance.Language, out var indexForGroup);

        // A current language missing from the array counts as index 0. With three languages,
        // current index 0 and offset -1, index is -1, becomes 2 after adding the length, and stays
        // 2 after the modulo.
        var index = indexForGroup + indexOffset;
        if (index < 0)
        {
            index += languages.Length;
        }
        index = index % languages.Length;

        return languages[index];
    }
}
