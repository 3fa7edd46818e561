// Stand-in for UnityEngine's Material: a rendering asset that renders nothing.
namespace UnityEngine
{
    public class Material : Object
    {
    }
}
