// Stand-in for UnityEngine's AnimationClip: an animation asset with no curves; sampling it moves nothing.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>Zero: a clip here has no keys, so it lasts no time.</summary>
        public float length
        {
            get { return 0f; }
        }

        public bool isLooping
        {
            get { return false; }
        }

        /// <summary>Nothing to apply: the clip has no curves.</summary>
        public void SampleAnimation(GameObject go, float time)
        {
        }
    }
}
