/*
 * Easing curves for movement over a normalized time t (0 at the start, 1 at the end).
 */
namespace Berry.Utils
{
    public static class EasingFunctions
    {
        public static float easeOutCubic(float t)
        {
            t -= 1f;
            return t * t * t + 1f;
        }

        public static float easeInOutQuad(float t)
        {
            return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
        }

        /// <summary>
        /// Overshoots the end a little and settles back on it.
        /// </summary>
        public static float easeBackOut(float t)
        {
            const float overshoot = 1.70158f;
            t -= 1f;
            return t * t * ((overshoot + 1f) * t + overshoot) + 1f;
        }
    }
}
