// Stand-in for UnityEngine's Texture: the base of images; it holds no pixels.
namespace UnityEngine
{
    public class Texture : Object
    {
    }
}
