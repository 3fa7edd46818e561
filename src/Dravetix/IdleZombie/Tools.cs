/*
 * Button handlers that give the player 10000 of a currency through the local server, then save and
 * sync the player.
 */
using Dravetix.LocalServer;
using Dravetix;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class Tools : MonoBehaviour
    {
        /// <summary>
        /// 给自己加木头的按钮响应事件
        /// </summary>
        public void AddWood()
        {
            // This adds gold, not wood, despite the method name.
            LocalServerService.Instance.AddGold(10000);
            // Saving comes before SyncPlayer in both handlers.
            LocalServerService.Instance.SavePlayer();
            LocalServerService.Instance.SyncPlayer();
        }

        /// <summary>
        /// 给自己加钻石的按钮响应事件
        /// </summary>
        public void AddDiamond()
        {
            LocalServerService.Instance.AddDiamond(10000);
            LocalServerService.Instance.SavePlayer();
            LocalServerService.Instance.SyncPlayer();
        }
    }
}
