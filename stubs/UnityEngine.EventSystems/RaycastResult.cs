// Stand-in for UnityEngine.EventSystems' RaycastResult: an object under the pointer and the screen point it was hit at.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public Vector2 screenPosition;

        public GameObject gameObject { get; set; }
    }
}
