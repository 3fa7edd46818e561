/*
 * Startup tests run the game through PlayerRun with a script of commands, one per line, and check
 * the text it prints. They cover the order in which the startup workers start and the startup's
 * progress. They also check that an online login falls back to offline, and that a save from a
 * newer build stops the start until it is replaced by an older one.
 */
using System.IO;
using System.Linq;
using Dravetix.LocalServer;
using Xunit;

namespace Game.Tests
{
    public class StartupTests
    {
        [Fact]
        public void StartRunsEachWorkerThenAllDone()
        {
            using (var player = new PlayerRun())
            {
                var output = player.Run("show Startup.Progress\nscreen\nwait 0.5\nscreen\nwait 2\n", 1.3f);
                // Starting at -1 also catches a missing worker: IndexOf then gives -1, which is
                // not greater than last.
                var last = -1;
                foreach (var worker in new[] { "VerifyGameDoc", "VerifyGameVersionTask", "DownloadConfigTask", "CheckPatchTask", "DataPreloadTask", "DummyTask", "StartLogin", "ChangeMenuTask_Loading", "ChangeMenuTask_MainMenu", "SceneLoadingTask" })
                {
                    var at = output.IndexOf("Start next task " + worker);
                    Assert.True(at > last, worker + " in order:\n" + output);
                    last = at;
                }
                Assert.True(output.IndexOf("All done") > last, output);
                // The first line without a "[" prefix is what the first show printed: the progress
                // value, expected between 0.5 and 0.99.
                var progress = output.Split('\n').First(line => !line.StartsWith("["));
                Assert.InRange(float.Parse(progress, System.Globalization.CultureInfo.InvariantCulture), 0.5f, 0.99f);
                // The patch check takes the local bundles; the timed menu states come in turn.
                Assert.Matches(@"Initialize Manager\. url=.*/AssetBundles/\n", output);
                Assert.Contains("AssetBundle initialized.", output);
                Assert.True(output.IndexOf("State: Loading\n") < output.IndexOf("State: Loading > MainMenu\n"), output);
            }
        }

        [Fact]
        public void OnlineLoginGoesOfflineWithTheGameServerSwitchedOffAndTheGameStarts()
        {
            using (var player = new PlayerRun())
            {
                var output = player.Run("show PlayerInfo.ViewGold\n", 4, "--online");
                Assert.Contains("Start next task GameLogin", output);
                // The shown gold, 500, must be the last output before the player stops.
                Assert.EndsWith("\n500\nPlayer stopped\n", output);
            }
        }

        [Fact]
        public void SaveOfNewerBuildStopsTheStartAndItsAnswerQuits()
        {
            using (var player = new PlayerRun())
            {
                var path = Path.Combine(player.DataPath, "Version.json");
                // The save records build 1.0.10, so the start is refused and only the message
                // box's Yes, which quits, is left.
                SaveHelper.Save(new Version { saveVersion = "1.0.10" }, path, EncryptionService.Instance);
                var output = player.Run("screen\ntap MessageBox.YesCommand\nshow Startup.Progress\n");
                Assert.Contains("MessageBox: MessageBox | 版本错误", output);
                Assert.DoesNotContain("All done", output);
                Assert.EndsWith("Application quit\n", output);

                // Overwriting the same data path with 1.0.4 lets a run with an empty script reach
                // "All done".
                SaveHelper.Save(new Version { saveVersion = "1.0.4" }, path, EncryptionService.Instance);
                Assert.Contains("All done", player.Run(string.Empty));
            }
        }
    }
}
