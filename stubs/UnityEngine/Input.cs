// Stand-in for UnityEngine's Input: there is no keyboard, mouse or touch screen here, so nothing is ever pressed; fingers are on the screen only where the Player's pinch (or a test) puts them.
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

        private static Touch[] touches = new Touch[0];

        /// <summary>
        /// Stand-in extra (not in the engine): the fingers on the screen from now on, as the touch
        /// screen would report them each frame; none lifts them all (PlayerLoop.Reset does too).
        /// </summary>
        public static void SetTouches(params Touch[] fingers)
        {
            touches = fingers ?? new Touch[0];
        }

        public static int touchCount
        {
            get { return touches.Length; }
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

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touches.Length)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return touches[index];
        }
    }
}
