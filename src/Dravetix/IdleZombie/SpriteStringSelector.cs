/*
 * Sets an Image's sprite by looking the bound string up among keyed configs. Start records the
 * current sprite as the fallback, indexes configs by key, and binds path to StringValue when path
 * is not empty.
 */
using System.Collections.Generic;
using Dravetix.DataBinding;
using UnityEngine;
using UnityEngine.UI;

namespace Dravetix.IdleZombie
{
	[AddComponentMenu("Dravetix/DataBinding/Binder/Selector/Sprite String Selector")]
	[Binder]
	public class SpriteStringSelector : MonoBehaviour
	{
		[System.Serializable]
		public class Config
		{
			public string key;
			public Sprite sprite;
		}
		public string path;
		public Config[] configs;

		private Image graphic;

		private Sprite defaultSprite;

		private IBinding binding;

		private IDataContext dataContext;

		private Dictionary<string, Config> configDictionary;

		public string StringValue
		{
			set
			{
				Config config;
				// A null or unmatched string restores the default sprite recorded in Start.
				if (value == null || !configDictionary.TryGetValue(value, out config))
				{
					graphic.sprite = defaultSprite;
					return;
				}
				else
					if (graphic == null)
				{
					graphic = GetComponent<Image>();
					defaultSprite = graphic.sprite;
				}
				graphic.sprite = config.sprite;
			}
		}

		// Use this for initialization
		private void Start()
		{
			if (graphic == null)
			{
				graphic = GetComponent<Image>();
				defaultSprite = graphic.sprite;
			}

			configDictionary = new Dictionary<string, Config>();
			foreach (var config in configs)
			{
				// A duplicate key makes Add throw ArgumentException and a null key throws
				// ArgumentNullException, so Start stops before binding.
				configDictionary.Add(config.key, config);
			}

			if (string.IsNullOrEmpty(path)) return;
			CreateBinding();
		}

		private void OnDestroy()
		{
			// No binding exists when path was empty or Start stopped early, so there is nothing to
			// remove.
			if (binding == null) return;

			BindingUtility.RemoveBinding(binding, dataContext);
		}

		private void CreateBinding()
		{
			binding = new Binding(path, this, "StringValue");

			BindingUtility.AddBinding(binding, transform, out dataContext);
		}
	}
}
