/*
 * General helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace Berry.Utils
{
    public static class Utils
    {
        /// <summary>
        /// The value of the key in data received from a service, or null when it is absent.
        /// </summary>
        public static object GetDataValueForKey(Dictionary<string, object> data, string key)
        {
            object value;
            return data != null && data.TryGetValue(key, out value) ? value : null;
        }
        /// <summary>
        /// The four straight sides of a slot.
        /// </summary>
        public static readonly Side[] straightSides = { Side.Top, Side.Bottom, Side.Left, Side.Right };

        /// <summary>
        /// The step to the neighbour on that side (y up); none for Side.Null.
        /// </summary>
        public static int2 SideOffset(Side side)
        {
            return new int2(SideOffsetX(side), SideOffsetY(side));
        }

        public static int SideOffsetX(Side side)
        {
            switch (side)
            {
                case Side.Left: case Side.TopLeft: case Side.BottomLeft: return -1;
                case Side.Right: case Side.TopRight: case Side.BottomRight: return 1;
                default: return 0;
            }
        }

        public static int SideOffsetY(Side side)
        {
            switch (side)
            {
                case Side.Top: case Side.TopLeft: case Side.TopRight: return 1;
                case Side.Bottom: case Side.BottomLeft: case Side.BottomRight: return -1;
                default: return 0;
            }
        }

        /// <summary>
        /// The opposite side.
        /// </summary>
        public static Side MirrorSide(Side side)
        {
            switch (side)
            {
                case Side.Top: return Side.Bottom;
                case Side.Bottom: return Side.Top;
                case Side.Left: return Side.Right;
                case Side.Right: return Side.Left;
                case Side.TopLeft: return Side.BottomRight;
                case Side.BottomRight: return Side.TopLeft;
                case Side.TopRight: return Side.BottomLeft;
                case Side.BottomLeft: return Side.TopRight;
                default: return Side.Null;
            }
        }

        public static T GetRandom<T>(this ICollection<T> collection)
        {
            if (collection.Count == 0)
                return default(T);
            int index = UnityEngine.Random.Range(0, collection.Count);
            foreach (T item in collection)
                if (index-- == 0)
                    return item;
            return default(T);
        }

        /// <summary>
        /// A coroutine that ends when the condition has held for the delay.
        /// </summary>
        public static IEnumerator WaitFor(Func<bool> condition, float delay)
        {
            float since = -1;
            while (since < 0 || Time.time - since < delay)
            {
                if (!condition())
                    since = -1;
                else if (since < 0)
                    since = Time.time;
                yield return null;
            }
        }

        /// <summary>
        /// WaitFor as an MEC coroutine.
        /// </summary>
        public static IEnumerator<float> WaitForAction(Func<bool> condition, float delay)
        {
            float since = -1;
            while (since < 0 || Time.time - since < delay)
            {
                if (!condition())
                    since = -1;
                else if (since < 0)
                    since = Time.time;
                yield return Timing.WaitForOneFrame;
            }
        }

        /// <summary>
        /// The angle in degrees of the side's direction from the right, counter-clockwise.
        /// </summary>
        public static float SideToAngle(Side side)
        {
            return Mathf.Atan2(SideOffsetY(side), SideOffsetX(side)) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// The side, as animations name it (Left, Right, Up, Down), where a neighbour lies that is
        /// diffX, diffY away the other way; "" for none.
        /// </summary>
        public static string GetAnimDirectionName(int diffX, int diffY)
        {
            if (diffX != 0)
                return diffX > 0 ? "Left" : "Right";
            if (diffY != 0)
                return diffY > 0 ? "Down" : "Up";
            return string.Empty;
        }
    }
}
