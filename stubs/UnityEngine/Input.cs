// Stand-in for UnityEngine.Input and Screen: the mouse/touch and keys come from the host (through
// StandIns.Engine.Press/Move/Release/Key), one fed event per frame; the screen size is set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only two of Unity's key codes exist here; Escape keeps Unity's value of 27.
    /// </summary>
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        internal struct Fed { internal int kind; internal Vector3 point; internal KeyCode key; }   // kind 0 press, 1 move, 2 release, 3 key
        static readonly Queue<Fed> fed = new Queue<Fed>();
        static bool held, down, up;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        /// <summary>
        /// Only button 0 is reported here; buttons 1 and 2, which Unity tracks, always give false.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        internal static void Feed(int kind, Vector3 point, KeyCode key = KeyCode.None) { fed.Enqueue(new Fed { kind = kind, point = point, key = key }); }

        internal static void BeginFrame()
        {
            down = up = false;
            keysDown.Clear();
            if (fed.Count == 0) return;
            var e = fed.Dequeue();
            if (e.kind == 3) { keysDown.Add(e.key); return; }
            mousePosition = e.point;
            if (e.kind == 0) down = held = true;
            if (e.kind == 2) { up = true; held = false; }
        }

        internal static void Reset()
        {
            fed.Clear(); keysDown.Clear();
            held = down = up = false;
            mousePosition = Vector3.zero;
        }
    }

    public enum ScreenOrientation { Unknown, Portrait, LandscapeLeft = 3 }

    public static class Screen
    {
        internal const int DefaultWidth = 1080, DefaultHeight = 1920;
        public static int width { get; private set; } = DefaultWidth;
        public static int height { get; private set; } = DefaultHeight;
        public static float dpi { get; set; } = 420f;
        public static bool fullScreen { get; set; } = true;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }
}
