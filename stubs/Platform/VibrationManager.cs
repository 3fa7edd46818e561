// Stand-in for the device's vibration service: it holds its switch; this device has no vibration.
namespace Dravetix.Platform
{
    public class VibrationManager
    {
        private static VibrationManager instance;
        public static VibrationManager Instance => instance ?? (instance = new VibrationManager());

        /// <summary>
        /// The player's switch for vibration.
        /// </summary>
        public bool enabledVibration = true;
    }
}
