// Stand-in for UnityEngine's Touch: one finger on the screen (as Input reports it).
namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }
    }
}
