/*
 * Shows a bound value in the Text on this object. Without formatKey it shows the value's ToString
 * text. With formatKey, the value is inserted into that key's localized format string. The Text
 * setter caches the value so OnLocalize can rebuild the text after a language change. That handler
 * is subscribed in Start and removed in OnDestroy only when formatKey is non-empty. textStyle is
 * applied only on language changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravetix.DataBinding;

namespace Dravetix.IdleZombie
{
  [AddComponentMenu( "Dravetix/DataBinding/Binder/UI/Localize Text Binder" )]
	[RequireComponent( typeof( UnityEngine.UI.Text ) )]
	[BinderAttribute]
	public class LocalizeTextBinder : MonoBehaviour
	{
		public string path;

		public string formatKey;

		object value;

		public global::TextStyle textStyle;

		Text target;

		IBinding binding;

		IDataContext dataContext;

		void Start()
		{
			target = GetComponent<Text>();
			// Returning here skips both the binding and the language subscription.
			if( target == null )
			{
				Debug.LogError( "Require Text Component", gameObject );
				return;
			}

			CreateBinding();

			if( !string.IsNullOrEmpty( formatKey ) )
			{
				global::Localization.Instance.LanguageChanged += OnLocalize;
			}
		}

		void OnDestroy()
		{
			BindingUtility.RemoveBinding( binding, dataContext );

			if( !string.IsNullOrEmpty( formatKey ) )
			{
				global::Localization.Instance.LanguageChanged -= OnLocalize;
			}
		}

		void CreateBinding()
		{
			binding = new Binding( path, this, "Text" );
			BindingUtility.AddBinding( binding, transform, out dataContext );
		}

		void SetText( object value )
		{
			// Without a key, null clears the text. With a key, the value fills {0}: for example,
			// format "Lv {0}" with value 5 gives "Lv 5".
			if( string.IsNullOrEmpty( formatKey ) )
			{
				if( value == null )
				{
					target.text = null;
					return;
				}

				target.text = value.ToString();
			}
			else
			{
				var formatValue = global::Localization.Instance.Get( formatKey );
				target.text = string.Format( formatValue, value );
			}
		}

		public object Text
		{
			set
			{
				this.value = value;
				SetText( value );
			}
		}

	    void OnLocalize()
	    {
		    if (string.IsNullOrEmpty(formatKey ))
		    {
			    Debug.LogWarning("Key is empty", gameObject);
			    return;
		    }

		    var formatValue = global::Localization.Instance.Get(formatKey );
		    // An empty lookup counts as an unknown key and leaves the current text as it is.
		    if (string.IsNullOrEmpty(formatValue))
		    {
			    Debug.LogWarning($"Invalid key {formatKey}", gameObject);
			    return;
		    }
			target.text = string.Format( formatValue, value );

		    if( textStyle != null )
		    {
			    textStyle.ApplyStyle( target );
		    }
	    }
	}
}
