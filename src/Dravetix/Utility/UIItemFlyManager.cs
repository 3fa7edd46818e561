using System;
using UnityEngine;

namespace Dravetix.Utility
{
    /// <summary>
    /// The flights of reward items across the UI to their counter (gold, diamonds, items, hearts):
    /// the camera that renders the UI, and the arrivals' event.
    /// </summary>
    public class UIItemFlyManager : MonoBehaviour
    {
        public enum TargetType
        {
            Gold,
            Diamond,
            Item,
            Heart,
        }

        private static UIItemFlyManager instance;

        /// <summary>
        /// The one in the scene, or null when there is none.
        /// </summary>
        public static UIItemFlyManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<UIItemFlyManager>();
                }
                return instance;
            }
        }

        /// <summary>
        /// The camera that renders the UI.
        /// </summary>
        public Camera uiCamera;

        /// <summary>
        /// Raised when a flight arrives, with its target and amount.
        /// </summary>
        public event Action<TargetType, double> ItemReachTarget;

        private void Awake()
        {
            if (!instance)
            {
                instance = this;
            }
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
