// Stand-in for UnityEngine's Input: there is no keyboard, mouse or touch screen here, so nothing is ever pressed.
using System;

namespace UnityEngine
{
    /// <summary>
    /// The Player delivers taps and drags through the event handlers instead.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        /// <summary>There are no touches, so every index is out of range.</summary>
        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }
    }
}
