// Stand-in for UnityEngine.Time: the frame loop (EngineHost.Frame) advances it; timeScale applies.
// Part of the Unity stand-in (stubs/Unity).
using System;

namespace UnityEngine
{
    public static class Time
    {
        static readonly DateTime start = DateTime.UtcNow;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// fixedTime and timeSinceLevelLoad just return time, and smoothDeltaTime returns deltaTime
        /// unsmoothed; Unity tracks each of them separately.
        /// </summary>
        public static float fixedTime => time;
        public static float timeSinceLevelLoad => time;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)(DateTime.UtcNow - start).TotalSeconds;
        public static float smoothDeltaTime => deltaTime;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }
        internal static void ResetClock() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1; }
    }
}
