// The Player's level scenes: the building that SceneSwitchController loads, additively, under the
// scene name of the level's data.
using Dravetix.IdleZombie;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static partial class Scenes
    {
        private static void RegisterLevels()
        {
            SceneManager.RegisterScene("Level_1", BuildLevel);
        }

        private static void BuildLevel()
        {
        }
    }
}
