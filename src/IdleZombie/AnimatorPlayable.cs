/*
 * Playable that starts the named Animator state on Play; Stop, Resume and Pause do nothing.
 */
using Dravetix.Utility;
using UnityEngine;

namespace IdleZombie
{
    public class AnimatorPlayable :MonoBehaviour, IDravetixPlayable
    {
        public Animator animator;

        public string clipName;
        
        public void Play()
        {
            animator.Play(clipName);
        }
        public void Stop()
        { 
        }

        public void Resume()
        {
           
        }

        public void Pause()
        { 
          
        }
    }
}
