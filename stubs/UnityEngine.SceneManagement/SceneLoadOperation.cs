// Stand-in for the engine's scene loading work (not public in the engine): the AsyncOperation of LoadSceneAsync.
namespace UnityEngine.SceneManagement
{
    internal sealed class SceneLoadOperation : AsyncOperation
    {
        private readonly string sceneName;
        private readonly LoadSceneMode mode;

        internal SceneLoadOperation(string sceneName, LoadSceneMode mode)
        {
            this.sceneName = sceneName;
            this.mode = mode;
        }

        internal override void Tick()
        {
            // Loading takes two frames; then it waits at 0.9 for allowSceneActivation, as the engine does.
            if (progressValue < 0.9f)
            {
                progressValue = progressValue + 0.45f >= 0.9f ? 0.9f : progressValue + 0.45f;
                if (progressValue < 0.9f)
                {
                    return;
                }
            }
            if (!allowSceneActivation)
            {
                return;
            }
            SceneManager.Load(sceneName, mode);
            Complete();
        }
    }
}
