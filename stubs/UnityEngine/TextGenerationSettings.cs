// Stand-in for UnityEngine's TextGenerationSettings: the settings a TextGenerator measures with.
namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        public int fontSize;
        public Vector2 generationExtents;
    }
}
