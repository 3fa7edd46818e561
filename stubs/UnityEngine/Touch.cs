// Stand-in for UnityEngine's Touch: one finger on the screen (Input has none to give).
namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; }

        public Vector2 deltaPosition { get; }
    }
}
