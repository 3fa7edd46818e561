// Stand-in for UnityEngine's Time: simulated time, each frame a fixed 1/60 s, so runs repeat exactly.
using System;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The length of every frame, in unscaled seconds.</summary>
        internal const double Step = 1.0 / 60.0;

        /// <summary>The slack timers allow: their seconds come as floats (0.1f is a little over 0.1).</summary>
        internal const double Tolerance = 1e-6;

        private static double scaledSeconds;
        private static double unscaledSeconds;
        private static double backgroundSeconds;
        private static int frames;
        private static float scale = 1f;
        private static float fixedStep = (float)Step;

        public static float deltaTime
        {
            get { return (float)Step * scale; }
        }

        public static float unscaledDeltaTime
        {
            get { return (float)Step; }
        }

        public static float time
        {
            get { return (float)scaledSeconds; }
        }

        public static float unscaledTime
        {
            get { return (float)unscaledSeconds; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)(unscaledSeconds + backgroundSeconds); }
        }

        public static float timeScale
        {
            get { return scale; }
            set { scale = Math.Max(0f, value); }
        }

        public static float fixedDeltaTime
        {
            get { return fixedStep; }
            set { fixedStep = value; }
        }

        /// <summary>Scaled time in double precision, for the timers of coroutines, Invoke and Destroy.</summary>
        internal static double ScaledSeconds
        {
            get { return scaledSeconds; }
        }

        internal static double UnscaledSeconds
        {
            get { return unscaledSeconds; }
        }

        /// <summary>The number of the frame being run (0 before the first).</summary>
        internal static int FrameNumber
        {
            get { return frames; }
        }

        internal static void BeginFrame()
        {
            frames++;
        }

        internal static void EndFrame()
        {
            scaledSeconds += Step * scale;
            unscaledSeconds += Step;
        }

        /// <summary>Time spent in the background, where no frame runs: only the real time moves on.</summary>
        internal static void PassInBackground(float seconds)
        {
            backgroundSeconds += seconds;
        }

        internal static void Reset()
        {
            scaledSeconds = 0.0;
            unscaledSeconds = 0.0;
            backgroundSeconds = 0.0;
            frames = 0;
            scale = 1f;
            fixedStep = (float)Step;
        }
    }
}
