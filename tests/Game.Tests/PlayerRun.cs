using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Dravetix.LocalServer;
using Newtonsoft.Json.Linq;

namespace Game.Tests
{
    /// <summary>
    /// Runs the Player as its own process on a persistentDataPath of the test's, feeding it typed
    /// commands, and gives back what it printed.
    /// </summary>
    public sealed class PlayerRun : IDisposable
    {
        public string DataPath { get; } = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public PlayerRun()
        {
            Directory.CreateDirectory(DataPath);
        }

        public string Run(string commands, float bootSeconds = 4, params string[] options)
        {
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.ArgumentList.Add("exec");
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
            info.ArgumentList.Add(bootSeconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
            foreach (var option in options)
            {
                info.ArgumentList.Add(option);
            }
            info.Environment["UNITY_PERSISTENT_DATA_PATH"] = DataPath;
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(commands);
                process.StandardInput.Close();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output + error.Result;
            }
        }

        public string SavePath => Path.Combine(DataPath, "PlayerSave.sav");

        public JObject LoadSave()
        {
            return SaveHelper.Load<JObject>(SavePath, EncryptionService.Instance);
        }

        /// <summary>
        /// Starts a new game, then changes its save as the game would have left it.
        /// </summary>
        public void EditSave(Action<JObject> edit)
        {
            Run(string.Empty);
            var save = LoadSave();
            edit(save);
            SaveHelper.Save(save, SavePath, EncryptionService.Instance);
        }

        /// <summary>
        /// Starts a new game, then changes its save as the game would have left it, the tutorial
        /// done: every stage's flag set.
        /// </summary>
        public void EditSaveTutorialDone(Action<JObject> edit)
        {
            EditSave(save =>
            {
                save["tutorialFlag"] = ulong.MaxValue;
                edit(save);
            });
        }

        public static JObject Floor(JObject save, string itemID)
        {
            return (JObject)save["floors"].First(f => (string)f["itemID"] == itemID);
        }

        public static void SetLevel(JObject save, string itemID, int level)
        {
            var floor = Floor(save, itemID);
            floor["level"] = floor["realLevel"] = level;
        }

        public void Dispose()
        {
            Directory.Delete(DataPath, true);
        }
    }
}
