// Stand-in for UnityEngine's RenderTexture: a texture a camera would draw into; nothing is drawn.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
        }
    }
}
