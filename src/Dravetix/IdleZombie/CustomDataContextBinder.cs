/*
 * Feeds the object found at path into the DataContext on this object, starting the binding lookup
 * at transform.parent rather than here. With unregister on, the source is cleared while the object
 * is disabled and restored from the cached value on enable.
 */
using UnityEngine;
using UnityEngine.UI;
using Dravetix.DataBinding;

namespace Dravetix.IdleZombie
{
	[RequireComponent( typeof( DataContext ) )]
	[AddComponentMenu( "Dravetix/DataBinding/Binder/UI/DataContext Binder" )]
	[Binder]
	public class CustomDataContextBinder : MonoBehaviour
	{
		public string path;

		public bool unregister;

		DataContext sourceContext;

		Binding binding;

		IDataContext dataContext;

		object context;

		void Start()
		{
			CreateBinding();
		}

		void OnDestroy()
		{
			BindingUtility.RemoveBinding( binding, dataContext );
		}

		void OnEnable()
		{
			// A null binding means Start has not run yet, so sourceContext is not fetched.
			if( binding == null || !unregister )
			{
				return;
			}

			sourceContext.Source = context;
		}

		void OnDisable()
		{
			if( binding == null || !unregister )
			{
				return;
			}

			sourceContext.Source = null;
		}

		void CreateBinding()
		{
			sourceContext = GetComponent<DataContext>();
			binding = new Binding( path, this, "Source" );
			BindingUtility.AddBinding( binding, transform.parent, out dataContext );
		}

		public object Source
		{
			get
			{
				return context;
			}

			set
			{
				// Repeated values are skipped by reference equality.
				if( context == value )
				{
					return;
				}

				// With unregister on, a value that arrives while the object is inactive is only
				// cached, and OnEnable applies it later.
				if( !unregister || gameObject.activeInHierarchy )
				{
					sourceContext.Source = value;
				}

				context = value;
			}
		}
	}
}
