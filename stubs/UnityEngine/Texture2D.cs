// Stand-in for UnityEngine's Texture2D: an image asset with no pixels.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
    }
}
