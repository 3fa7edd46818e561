/*
 * Switches a UI Graphic between a highlight material and color and its defaults according to a
 * bound bool. Start records the defaults, then binds path to IsEnabled, and OnDestroy removes the
 * binding.
 */
using Dravetix.DataBinding;
using UnityEngine;
using UnityEngine.UI;

namespace Dravetix.IdleZombie
{
	[AddComponentMenu("Dravetix/DataBinding/Binder/Selector/Material Bool Selector")]
	[Binder]
	public class MaterialBoolSelector : MonoBehaviour
	{
		public string path;
		public bool inverse;
		public Color color;

		public Material material;

		private Graphic graphic;

		private Material defaultMaterial;
		private Color defaultColor;

		private IBinding binding;

		private IDataContext dataContext;

		public bool IsEnabled
		{
			set
			{
				// inverse flips the bound value, so with inverse set a false value applies
				// material and color.
				if (inverse ? !value : value)
				{
					graphic.material = material;
					graphic.color = color;
				}
				else
				{
					// Sprites with an alpha split texture need Unity's ETC1 default material to
					// read their separate alpha texture, so they get it instead of the stored
					// default.
					if (graphic is Image && (graphic as Image).sprite != null && (graphic as Image).sprite.associatedAlphaSplitTexture)
					{
						graphic.material = UnityEngine.UI.Image.defaultETC1GraphicMaterial;
						graphic.color = defaultColor;
					}
					else
					{
						graphic.material = defaultMaterial;
						graphic.color = defaultColor;
					}
				}
			}
		}

		// Use this for initialization
		private void Start()
		{
			graphic = GetComponent<Graphic>();

			defaultColor = graphic.color;
			// The Graphic's stock default material is kept, not whatever material it currently
			// uses.
			defaultMaterial = graphic.defaultMaterial;

			// The binding comes after the defaults are stored because the IsEnabled setter reads
			// them.
			CreateBinding();
		}

		private void OnDestroy()
		{
			BindingUtility.RemoveBinding(binding, dataContext);
		}

		private void CreateBinding()
		{
			binding = new Binding(path, this, "IsEnabled");

			BindingUtility.AddBinding(binding, transform, out dataContext);
		}
	}
}
