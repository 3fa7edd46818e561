/*
 * Loops an AnimationClip by sampling it directly each frame, scaled by animationSpeed.
 */
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class LightWeightAnimationPlayer : UnityEngine.MonoBehaviour
    {
        public AnimationClip clip;

        public float animationSpeed = 1.0f;
        private float timer;
        // Start is called before the first frame update
        void Start()
        {
            // An Animator is added only when missing and kept disabled, so it does not drive the
            // transforms itself.
            if (!GetComponent<Animator>())
            {
                var sp = gameObject.AddComponent<Animator>();
                sp.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
                sp.enabled = false;
            }
        }

        // Update is called once per frame
        void Update()
        {
            timer += Time.deltaTime * animationSpeed;
            clip.SampleAnimation(gameObject, timer);
            // After sampling once past the clip end, resets to 0 instead of carrying over the
            // overshoot.
            if (timer > clip.length)
            {
                timer = 0;
            }
        }
    }
}
