using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dravetix.IdleZombie;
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
    /// reach. The engine and the game's singletons are static, so these tests run one at a time,
    /// and each starts as a new run of the program would: the game's static fields as they were
    /// before the first game, its three data managers emptied.
    /// </summary>
    public sealed class InProcessGame : IDisposable
    {
        private static List<(FieldInfo field, object value)> initialStatics;

        public InProcessGame(string dataPath, float seconds = 4)
        {
            if (initialStatics == null)
            {
                initialStatics = typeof(GlobalManager).Assembly.GetTypes()
                    .Where(type => !type.ContainsGenericParameters)
                    .SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(field => !field.IsLiteral && !field.IsInitOnly)
                    .Select(field => (field, field.GetValue(null)))
                    .ToList();
            }
            else
            {
                PlayerCharacter.Instance.ClearInstance();
                GameStateManager.Instance.ClearInstance();
                BagManager.Instance.ClearInstance();
                foreach (var (field, value) in initialStatics)
                {
                    field.SetValue(null, value);
                }
            }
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
