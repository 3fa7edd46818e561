// Stand-in for the engine's scene unloading work (not public in the engine): the AsyncOperation of UnloadSceneAsync.
namespace UnityEngine.SceneManagement
{
    internal sealed class SceneUnloadOperation : AsyncOperation
    {
        private readonly SceneData scene;

        internal SceneUnloadOperation(SceneData scene)
        {
            this.scene = scene;
        }

        internal override void Tick()
        {
            if (scene.isLoaded)
            {
                SceneManager.Unload(scene);
            }
            Complete();
        }
    }
}
