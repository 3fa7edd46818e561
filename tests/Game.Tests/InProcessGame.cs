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
    /// before the first game, its singletons new.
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
                foreach (var (field, value) in initialStatics)
                {
                    field.SetValue(null, value);
                }
                // The singletons held by a Nested class can't be replaced: each takes the fields of a new one.
                foreach (var holder in typeof(GlobalManager).Assembly.GetTypes().Where(type => type.Name == "Nested"))
                {
                    var instance = holder.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                    var fresh = Activator.CreateInstance(instance.GetType(), true);
                    for (var type = instance.GetType(); type != null; type = type.BaseType)
                    {
                        foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            field.SetValue(instance, field.GetValue(fresh));
                        }
                    }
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
