/*
 * Turns a speaker's Speak animation and all of its effect objects on or off together.
 */
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class EvacuateSpeaker : MonoBehaviour
    {
        private const string workAnim = "Speak";

        public GameObject[] effects;

        private Animator animator;

        void Awake()
        {
            animator = GetComponentInChildren<Animator>();
        }

        public void Work(bool work)
        {
            animator.SetBool(workAnim, work);

            // With no effects, only the animation changes.
            if (effects.Length == 0)
            {
                return;
            }

            for (int i = 0; i < effects.Length; i++)
            {
                effects[i].SetActive(work);
            }
        }
    }
}
