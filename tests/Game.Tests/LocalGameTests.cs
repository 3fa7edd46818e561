/*
 * Checks a new game's starting data, that gold outlives a restart, and that an unreadable save
 * ends in an error box whose answer quits. The first test uses both ways of running the game: a
 * typed-command run writes the save, then an in-process game opens the same data path and reads
 * the bag directly. That in-process step is why the class joins the InProcess collection.
 */
using System;
using System.IO;
using System.Linq;
using Dravetix.IdleZombie;
using Xunit;

namespace Game.Tests
{
    [Collection("InProcess")]
    public class LocalGameTests
    {
        [Fact]
        public void NewGameStartsWithTheDataOfTheTables()
        {
            using (var player = new PlayerRun())
            {
                // The output ends with the starting gold, 500, then the stop line.
                Assert.EndsWith("\n500\nPlayer stopped\n",
                    player.Run("show PlayerInfo.ViewGold\n"));

                // The in-process game is pointed at the same data path, so it reads the save the
                // run above left there.
                using (new InProcessGame(player.DataPath))
                {
                    var bag = BagManager.Instance;
                    // The IDs are sorted so the check does not depend on the order of the
                    // dictionary.
                    Assert.Equal(new[] { "Floor_Canteen", "Floor_Dorm", "Floor_Farm", "Floor_Landing", "Floor_Lobby", "Floor_Workshop" },
                        bag.FloorItemModels.Values.Select(f => f.NestData.ItemID).OrderBy(id => id));
                    Assert.Equal(new[] { "Catherine", "Survivor_Anna", "Survivor_Lily", "Survivor_Tom" }, bag.CharacterItemModels.Keys.OrderBy(id => id));
                }
            }
        }

        [Fact]
        public void GoldGainedIsSavedAndStillThereAfterARestart()
        {
            using (var player = new PlayerRun())
            {
                // Here AddWoodButton adds 10000 gold: 500 before, 10500 after the 0.1 s wait.
                Assert.Contains("500\n10500\n", player.Run("show PlayerInfo.ViewGold\nclick AddWoodButton\nwait 0.1\nshow PlayerInfo.ViewGold\n"));
                Assert.Contains("All done", player.Run(string.Empty));
                // The third run starts from the save, so it shows 10500, not 500.
                Assert.EndsWith("10500\nPlayer stopped\n", player.Run("show PlayerInfo.ViewGold\n"));
            }
        }

        [Fact]
        public void UnreadableSaveOpensTheErrorBoxWhoseAnswerQuits()
        {
            using (var player = new PlayerRun())
            {
                player.Run(string.Empty);
                File.WriteAllText(player.SavePath, "not a save");
                var output = player.Run("screen\ntap MessageBox.YesCommand\n");
                Assert.Contains("MessageBox: MessageBox | Error | The game data could not be loaded. | Quit\n", output);
                // 'All done' is missing because the save could not be read, and the box's Quit
                // answer ends the output at the quit line.
                Assert.DoesNotContain("All done", output);
                Assert.EndsWith("Application quit\n", output);
            }
        }
    }
}
