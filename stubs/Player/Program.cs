// Stand-in for the Unity player: loads the first scene, runs the player loop on simulated time
// and takes typed commands, one a line, in place of touches and the screen.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        /// <summary>
        /// Game time run before the first command, while the start scenes do their work (a new
        /// game's first tutorial step holds input off until 3.5 s); an argument, if any, sets
        /// another. The argument --online starts with the online login, GameLogin.
        /// </summary>
        public const float BootSeconds = 4;

        public static int Main(string[] args)
        {
            var seconds = Array.Find(args, arg => arg != "--online");
            Scenes.Register(Array.IndexOf(args, "--online") >= 0);
            SceneManager.LoadScene("Splash");
            PlayerLoop.Run(seconds != null ? float.Parse(seconds, System.Globalization.CultureInfo.InvariantCulture) : BootSeconds);
            var commands = new Commands(Console.Out);
            string line;
            while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (!commands.Execute(line))
                {
                    break;
                }
            }
            PlayerLoop.SendApplicationMessage("OnApplicationQuit");
            Console.Out.WriteLine(PlayerLoop.QuitRequested ? "Application quit" : "Player stopped");
            return 0;
        }
    }
}
