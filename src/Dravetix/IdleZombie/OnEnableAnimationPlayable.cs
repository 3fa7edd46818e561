/*
 * Loops an AnimationClip on animationRoot by sampling it manually every frame from a coroutine
 * that runs while the component is enabled. The IDravetixPlayable methods only toggle a pause
 * flag: Play and Resume behave the same, and Pause and Stop behave the same. Stop does not rewind
 * the clip.
 */
using System.Collections;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    using Utility;
    public class OnEnableAnimationPlayable : MonoBehaviour, IDravetixPlayable
    {
        public AnimationClip clip;
        public GameObject animationRoot;
        public float animationSpeed =1;

        bool paused;
        Coroutine loop;
        IEnumerator DoScaleAnimation()
        {
            float timer = 0;
            float duration = clip.length;
            // The loop never ends by itself and only stops when the coroutine is stopped, by
            // disabling the object or this component.
            while (true)
            {
                if (paused)
                {
                    yield return null;
                    continue;
                }
                // Playback speed scales elapsed time. With a 2-second clip at speed 1, the clip is
                // sampled just past 2 seconds and then the timer wraps to 0.
                timer += Time.deltaTime * animationSpeed;
                clip.SampleAnimation(animationRoot, timer);
                if (timer > duration)
                {
                    timer = 0;
                }
                yield return null;
            }
        }

        void OnEnable()
        {
            // Each enable starts a fresh coroutine with the timer at 0. The paused flag survives
            // disable and enable.
            loop = StartCoroutine(DoScaleAnimation());
        }

        void OnDisable()
        {
            StopCoroutine(loop);
        }

        public void Pause()
        {
            paused = true;
        }

        public void Play()
        {
            paused = false;
        }

        public void Resume()
        {
            paused = false;
        }

        public void Stop()
        {
            paused = true;
        }

       
    }
}
