// Stand-in for UnityEngine.Audio's AudioMixer: a mixing asset; it mixes nothing. (The game imports the namespace and uses nothing in it.)
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }
}
