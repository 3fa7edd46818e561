/*
 * Plays an AnimationClip by sampling it onto animationRoot, or this object, from a coroutine
 * rather than through Animator states. Play, OnEnable when playOnEnable is set, and pointer clicks
 * start the coroutine or restart it. Pause and Resume toggle a flag the loop waits on, and Stop
 * ends it. An Animator is added in a disabled state when none exists.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using Dravetix.Utility;

namespace Dravetix.MergeZoo
{
	public class AnimationPlayable : MonoBehaviour, IDravetixPlayable, IPointerClickHandler
	{
		public float animationSpeed = 1f;
		public AnimationClip clip;
		public bool playOnEnable;
		public GameObject animationRoot;
		public bool random;
		public bool disableInput;

		Coroutine scaleTask;

		bool paused;

		bool restart;

		IEnumerator DoScaleAnimation()
		{
			if( GetComponent<Animator>() == null )
			{
				var animator = gameObject.AddComponent<Animator>();
				animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
				animator.enabled = false;
			}

			// With random set, playback starts at a random point within the clip length instead of
			// at 0.
			float timer = random ? Random.Range( 0.0f, clip.length ) : 0.0f;



			var duration = clip.length;


			var root = animationRoot ? animationRoot : gameObject;

			while( true )
			{
				// While paused no time is added, so the clip holds its pose.
				while( paused )
				{
					yield return null;
				}

				// restart is consumed here, so Play on a running looping clip rewinds it on the
				// next frame without a new coroutine.
				if( restart )
				{
					timer = 0;
					restart = false;
				}

				// For example, at speed 2 and 60 fps the timer grows by about 0.033 s per frame.
				timer += Time.deltaTime * animationSpeed;
				clip.SampleAnimation( root, timer );

				// Past the end the timer returns to 0. A looping clip carries on, while a
				// non-looping one ends the coroutine after a final sample taken beyond its length.
				if( timer > duration )
				{
					timer = 0;
					if( clip.isLooping )
					{
						yield return null;
					}
					else
					{
						break;
					}
				}

				yield return null;
			}
		}

		void OnEnable()
		{
			if( !playOnEnable )
			{
				return;
			}

			// A finished coroutine still leaves scaleTask set, so later enables and plays take
			// this branch, which replaces it.
			if( scaleTask != null )
			{
				restart = true;
				StopCoroutine( scaleTask );
				scaleTask = StartCoroutine( DoScaleAnimation() );
				return;
			}
			else
			{
				scaleTask = StartCoroutine( DoScaleAnimation() );
			}
			
		}

		void OnDisable()
		{
			// Deactivating the object has stopped the coroutine.
			if( !gameObject.activeInHierarchy )
			{
				scaleTask = null;
			}
		}

		public void Pause()
		{
			paused = true;
		}

		public void Play()
		{
			// StartCoroutine cannot run on an inactive object, so Play does nothing then.
			if( !gameObject.activeInHierarchy )
			{
				return;
			}

			if( scaleTask != null )
			{
				restart = true;

				// A non-looping clip's coroutine may already have ended, so it is replaced rather
				// than only flagged.
				if( !clip.isLooping )
				{
					StopCoroutine( scaleTask );
					scaleTask = StartCoroutine( DoScaleAnimation() );
				}

				return;
			}
			else
			{
				scaleTask = StartCoroutine( DoScaleAnimation() );
			}
		}

		public void Resume()
		{
			paused = false;
		}

		public void Stop()
		{
			if( scaleTask != null )
			{
				StopCoroutine( scaleTask );
				scaleTask = null;
			}
		}

		public void OnPointerClick( PointerEventData eventData )
		{
			if( disableInput )
			{
				return;
			}

			Play();
		}
	}
}
