// Stand-in for the Unity engine's Bounds: plain value type.
using System;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        /// <summary>
        /// Read-only here; Unity's Bounds also lets size, min and max be set.
        /// </summary>
        public Vector3 size => extents * 2f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        // Grows the box to take in the other box too.
        public void Encapsulate(Bounds other)
        {
            Vector3 low = min;
            Vector3 high = max;
            Vector3 otherLow = other.min;
            Vector3 otherHigh = other.max;
            Vector3 newLow = new Vector3(Math.Min(low.x, otherLow.x), Math.Min(low.y, otherLow.y), Math.Min(low.z, otherLow.z));
            Vector3 newHigh = new Vector3(Math.Max(high.x, otherHigh.x), Math.Max(high.y, otherHigh.y), Math.Max(high.z, otherHigh.z));
            center = (newLow + newHigh) * 0.5f;
            extents = (newHigh - newLow) * 0.5f;
        }

        public override string ToString() => "Center: " + center + ", Extents: " + extents;
    }
}
