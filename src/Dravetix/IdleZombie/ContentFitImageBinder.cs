/*
 * Binds a Sprite from the data context to the Image on this object, found by path and passed
 * through the converter named by converterName. Start records the RectTransform's size before
 * binding. Each new sprite then either takes its native size, when it is smaller than that size in
 * either dimension, or restores the recorded size. OnDestroy clears the sprite and removes the
 * binding.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravetix.DataBinding;

namespace Dravetix.IdleZombie
{
	[RequireComponent( typeof( UnityEngine.UI.Image ) )]
	[AddComponentMenu( "Dravetix/DataBinding/Binder/UI/Content Fit Image Binder" )]
	[BinderAttribute]
	public class ContentFitImageBinder : MonoBehaviour
	{
		public string path;

		public string converterName;

		IBinding binding;

		IDataContext dataContext;

		Image target;

		Vector2 sizeDelta;

		void Start()
		{
			// Captured before CreateBinding, so sprites are compared against the size set on the
			// object at start.
			sizeDelta = ( transform as RectTransform ).sizeDelta;

			CreateBinding();
		}

		void DelaySetMaterial()
		{
			// Runs 0.1 s after a sprite with an alpha split texture is set. It swaps in the ETC1
			// default material only while the Image still uses the plain default material, so any
			// other material is kept.
			if( target.material != UnityEngine.UI.Image.defaultGraphicMaterial )
			{
				return;
			}

            target.material = UnityEngine.UI.Image.defaultETC1GraphicMaterial;
		}

		void OnDestroy()
		{
			if( target != null )
			{
				target.sprite = null;
			}

			BindingUtility.RemoveBinding( binding, dataContext );
		}

		void CreateBinding()
		{
			target = GetComponent<UnityEngine.UI.Image>();
			if( target == null )
			{
				Debug.LogError( "Require Image Component", gameObject );
				return;
			}

			var converter = ValueConverterProvider.Instance.GetValueConverter( converterName );
			binding = new Binding( path, this, "Sprite", converter );
			BindingUtility.AddBinding( binding, transform, out dataContext );
		}

		bool markETC1Material;
		public Sprite Sprite
		{
			set
			{
				if( target == null )
				{
					return;
				}

				// Only Simple images are switched to the sprite's mesh outline.
				if( target.type == Image.Type.Simple )
				{
					target.useSpriteMesh = true;
				}

				// A sprite whose name contains "Clone" is destroyed when a different sprite
				// replaces it. Setting the same sprite again keeps it.
				if( target.sprite != null && target.sprite != value && target.sprite.name.Contains( "Clone" ) )
				{
					Destroy( target.sprite );
				}
				target.sprite = value;

				if( value == null )
				{
					return;
				}

				if( value.associatedAlphaSplitTexture )
				{
					Invoke( "DelaySetMaterial", 0.1f );
				}

				// With a recorded size of 200x100, a 150x300 sprite is narrower, so the Image
				// takes 150x300. A 250x120 sprite restores 200x100.
				if( value.rect.width < sizeDelta.x || value.rect.height < sizeDelta.y )
				{
					target.SetNativeSize();
				}
				else
				{
					( transform as RectTransform ).sizeDelta = sizeDelta;
				}
			}
		}
	}
}
