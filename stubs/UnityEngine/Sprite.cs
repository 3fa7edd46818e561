// Stand-in for UnityEngine's Sprite: an image asset with no pixels.
namespace UnityEngine
{
    public class Sprite : Object
    {
        /// <summary>Empty: there are no pixels.</summary>
        public Rect rect
        {
            get { return new Rect(0f, 0f, 0f, 0f); }
        }

        /// <summary>Null: there are no split-alpha textures here.</summary>
        public Texture2D associatedAlphaSplitTexture
        {
            get { return null; }
        }
    }
}
