// Stand-in for UnityEngine's AnimatorCullingMode: what an Animator does while it is off screen.
namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2
    }
}
