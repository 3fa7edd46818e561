// The Player's tutorial objects: the tutorial's panels and the scene's tutorial scripts.
namespace Player
{
    public static partial class Scenes
    {
        private static void BuildTutorial()
        {
        }
    }
}
