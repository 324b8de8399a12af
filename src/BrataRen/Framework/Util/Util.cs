using System;
using System.Globalization;
using UnityEngine;

namespace BrataRen.Framework.Util
{
    /// <summary>
    /// Small helpers shared by the game: clock readings, a delayed call on the frame loop, the
    /// position of a grid cell and hex colours.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Seconds since the Unix epoch (UTC).
        /// </summary>
        public static long GetTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Milliseconds since the Unix epoch (UTC).
        /// </summary>
        public static long GetUnixTimestampMS()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Runs the action on the frame loop after the given seconds; a delay of 0 runs it on the
        /// next frame.
        /// </summary>
        public static void DelayedCall(float delay, Action action)
        {
            LeanTween.delayedCall(delay, action);
        }

        /// <summary>
        /// The centre of cell (x, y) of a grid whose top-left corner is (left, top), each cell
        /// cubeSize wide with spacing between cells; rows go down.
        /// </summary>
        public static Vector3 GetPositionForGridIndex(int x, int y, float left, float top, float cubeSize, float spacing)
        {
            return new Vector3(left + x * (cubeSize + spacing) + cubeSize / 2,
                               top - y * (cubeSize + spacing) - cubeSize / 2, 0);
        }

        /// <summary>
        /// "RRGGBB" or "RRGGBBAA", with or without a leading '#'.
        /// </summary>
        public static Color HexToColor(string hex)
        {
            hex = hex.TrimStart('#');
            byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
            byte a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
            return new Color32(r, g, b, a);
        }
    }
}
