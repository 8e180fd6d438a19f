// Stand-in for the Unity engine (UnityEngine.Time): simulated time, advanced by EngineHost a fixed step each frame so runs repeat.
namespace UnityEngine
{
    public static class Time
    {
        internal static double _time, _unscaledTime;

        /// <summary>Game time at the start of this frame, in seconds (scaled by timeScale).</summary>
        public static float time => (float)_time;
        public static float deltaTime => EngineHost.FrameTime * timeScale;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        /// <summary>Unscaled simulated time: it too moves only with the frames.</summary>
        public static float realtimeSinceStartup => (float)_unscaledTime;
    }
}
