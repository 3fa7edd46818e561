// Stand-in for the engine's record of one loaded scene (not public in the engine); Scene is a handle to it.
namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        internal readonly string name;
        internal readonly int buildIndex;
        internal bool isLoaded;

        internal SceneData(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }
    }
}
