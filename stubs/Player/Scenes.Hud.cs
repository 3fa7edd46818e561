// The Player's HUD in "MainMenu": the texts and binders that show the view models.
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        private static void BuildHud()
        {
        }
    }
}
