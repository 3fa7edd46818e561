using System;
using System.Collections;
using UnityEngine;

namespace Dravetix.Utility
{
    /// <summary>
    /// Flies reward items across the UI to their counter (gold, diamonds, items, hearts) and tells
    /// when they arrive. Nothing is drawn here: a flight lasts flyDuration seconds.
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
        /// Seconds from the start of a flight to its arrival.
        /// </summary>
        public float flyDuration = 1f;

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

        /// <summary>
        /// Flies an amount to the counter of its target; on arrival onReach is called, then
        /// ItemReachTarget is raised.
        /// </summary>
        public void FlyItem(TargetType target, double amount, Action onReach = null)
        {
            StartCoroutine(Fly(target, amount, onReach));
        }

        private IEnumerator Fly(TargetType target, double amount, Action onReach)
        {
            yield return new WaitForSecondsRealtime(flyDuration);
            onReach?.Invoke();
            ItemReachTarget?.Invoke(target, amount);
        }
    }
}
