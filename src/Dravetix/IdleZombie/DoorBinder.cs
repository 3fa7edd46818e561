/*
 * Plays the Open or Close trigger on the door model's animator when Door asks for a state change.
 */
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class DoorBinder : MonoBehaviour
    {
        private const string openAnim = "Open";
        private const string closeAnim = "Close";

        public Animator animator;

        void Awake()
        {
            if (animator == null)
            {
                animator = GetComponentInChildren<Animator>();
            }
        }

        public void SetOpen(bool open)
        {
            // If no animator was found in the children, the call does nothing.
            if (animator == null)
            {
                return;
            }

            if (open)
            {
                animator.SetTrigger(openAnim);
            }
            else
            {
                animator.SetTrigger(closeAnim);
            }
        }
    }
}
