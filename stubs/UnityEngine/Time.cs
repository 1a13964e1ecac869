// Stand-in for UnityEngine.Time (Unity engine): a fixed step of 1/30 s a frame, plain.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameLength = 1f / 30f;
        static double scaledTime;

        public static float timeScale { get; set; } = 1f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get; private set; }

        /// <summary>
        /// Fixed at 1/30 s times timeScale, unlike Unity's measured frame time; maximumDeltaTime
        /// caps nothing here.
        /// </summary>
        public static float deltaTime => FrameLength * timeScale;
        public static float unscaledDeltaTime => FrameLength;
        public static float time => (float)scaledTime;
        internal static double timeAsDouble => scaledTime;

        internal static void Advance()
        {
            frameCount++;
            scaledTime += deltaTime;
        }

        internal static void Reset()
        {
            scaledTime = 0;
            frameCount = 0;
            timeScale = 1f;
            maximumDeltaTime = 1f / 3f;
        }
    }
}
