// Stand-in for the store's purchase service: nothing was ever paid for, so a restore finds nothing.
using UnityEngine;

namespace Dravetix.Platform
{
    public class ServiceProviderManager
    {
        private static ServiceProviderManager instance;
        public static ServiceProviderManager Instance => instance ?? (instance = new ServiceProviderManager());

        /// <summary>
        /// Restores the player's purchases: there are none, so nothing is restored.
        /// </summary>
        public void RestorePurchases(bool silent)
        {
            Debug.Log("Restore purchases: nothing was paid for");
        }
    }
}
