/*
 * Plays Animator states chosen by a bound string, where each Config maps one string value to
 * enter, loop and exit state names. Start fetches the Animator, registers a Binding from path to
 * the StringValue setter, then sets initialized. Sets made before that flag is set take the
 * enter/exit branch, and later ones play the loop state. OnDestroy removes the binding from the
 * data context recorded when it was added.
 */
using System;
using UnityEngine;
using Dravetix.DataBinding;

namespace Dravetix.DataBinding
{
	[BinderAttribute]
	public class StringAnimationSelector : MonoBehaviour
	{
		[Serializable]
		public class Config
		{
			public string value;
			public string enterAnim;
			public string loopAnim;
			public string exitAnim;
		}

		public string path;

		public Config[] configs;

		[ContextMenu( "DebugAnim" )]
		void DebugAnim()
		{
			// Fetched here as well because the context-menu command is not tied to Start having
			// run.
			animator = GetComponent<Animator>();
			animator.Play( debugAnim );
		}

		public string debugAnim;

		private IBinding binding;

		private IDataContext dataContext;

		private bool initialized = false;

		Animator animator;

		public string StringValue
		{
			set
			{
				// Array.Find returns the first config whose value matches exactly, so later
				// duplicates are ignored. An unmatched string leaves both the animation and
				// prevConfig unchanged.
				var config = Array.Find( configs, ( x ) => x.value == value );
				if( config == null )
				{
					return;
				}

				if( !initialized )
				{
					// The last matched config's exit state wins over the new config's enter state.
					// The enter state plays only when there is no previous config or it has no
					// exit state.
					if( prevConfig != null && !string.IsNullOrEmpty( prevConfig.exitAnim ) )
					{
						animator.Play( prevConfig.exitAnim );
					}
					else if( ! string.IsNullOrEmpty( config.enterAnim ) )
    				{
    					animator.Play( config.enterAnim );
    				}
				}
				else
				{
					animator.Play( config.loopAnim );
				}

				prevConfig = config;
			}
		}

		Config prevConfig;

		void Start()
		{
			// Must come before CreateBinding, because the StringValue setter plays through this
			// animator.
			animator = GetComponent<Animator>();

			CreateBinding();

			initialized = true;
		}

		void OnDestroy()
		{
			BindingUtility.RemoveBinding( binding, dataContext );
		}

		void CreateBinding()
		{
			binding = new Binding( path, this, "StringValue" );
			BindingUtility.AddBinding( binding, transform, out dataContext );
		}
	}
}
