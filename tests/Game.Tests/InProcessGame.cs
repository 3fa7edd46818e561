using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    [CollectionDefinition("InProcess", DisableParallelization = true)]
    public class InProcessCollection
    {
    }

    /// <summary>
    /// Runs the Player's scenes in the test's own process, for what the typed commands can't
    /// reach; the engine is static, so these tests run one at a time.
    /// </summary>
    public sealed class InProcessGame : IDisposable
    {
        public InProcessGame(string dataPath, float seconds = 4)
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
            PlayerLoop.Reset();
            Player.Scenes.Register();
            SceneManager.LoadScene("Splash");
            PlayerLoop.Run(seconds);
        }

        public void Dispose()
        {
            PlayerLoop.Reset();
        }
    }
}
