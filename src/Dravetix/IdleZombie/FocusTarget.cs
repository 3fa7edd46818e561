using System;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    /// <summary>
    /// Serializable settings for a camera focus move; angle and distance are internal working
    /// values that are not serialized.
    /// </summary>
    [Serializable]
    public class FocusTarget
    {
        public float duation;
        public Vector3 targetAngle;
        internal Vector3 angle;
        public bool forceDis;
        public float targetDistance;
        internal float distance;
    }
}
