using Dravetix.LocalServer;

namespace Dravetix.IdleZombie
{
    public partial class CharacterViewModel
    {
        /// <summary>
        /// Called once the helicopter has flown the survivors out: the box closes, the UI comes
        /// back and the server is asked for the next level, which ReplyLoadLevelEvent loads.
        /// </summary>
        private void EvacuateSuccess()
        {
            Close();
            ScreenManagerEx.Instance.SetCanvasActive(true);
            ClientService.Instance.ServerService.LoadNextLevel();
        }
    }
}
