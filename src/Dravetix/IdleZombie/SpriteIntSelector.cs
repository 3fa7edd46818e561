/*
 * Sets an Image's sprite from a bound integer used as an index into sprite. Start records the
 * Image's current sprite as the fallback and, when path is not empty, binds path to IntValue.
 */
using Dravetix.DataBinding;
using UnityEngine;
using UnityEngine.UI;

namespace Dravetix.IdleZombie
{
	[AddComponentMenu("Dravetix/DataBinding/Binder/Selector/Sprite Int Selector")]
	[Binder]
	public class SpriteIntSelector : MonoBehaviour
	{
		public string path;
		public Sprite[] sprite;

		private Image graphic;

		private Sprite defaultSprite;

		private IBinding binding;

		private IDataContext dataContext;

		public int IntValue
		{
			set
			{
				// Indexes outside the array fall back to the default. With three sprites, 2 picks
				// sprite[2], while 3 or -1 restore the default.
				if (value < 0 || value >= sprite.Length)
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
				graphic.sprite = sprite[value];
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
			if (string.IsNullOrEmpty(path)) return;
			CreateBinding();
		}

		private void OnDestroy()
		{
			// No binding exists when path was empty, so there is nothing to remove.
			if (binding == null) return;

			BindingUtility.RemoveBinding(binding, dataContext);
		}

		private void CreateBinding()
		{
			binding = new Binding(path, this, "IntValue");

			BindingUtility.AddBinding(binding, transform, out dataContext);
		}
	}
}
