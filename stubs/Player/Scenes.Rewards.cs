// The Player's reward objects: the ads' and rewards' view models in "MainMenu" and the airdrop
// in the level scene.
using System.Collections.Generic;
using Dravetix.IdleZombie;

namespace Player
{
    public static partial class Scenes
    {
        private static void BuildRewards(ViewModelManager viewModels)
        {
        }

        private static void BuildLevelRewards(Dictionary<string, FloorEntity> floors, Door door)
        {
        }
    }
}
