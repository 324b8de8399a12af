// Stand-in for UnityEngine.Input and Screen: the mouse/touch and keys come from the host (through
// StandIns.Engine.Press/Move/Release/Key), one fed event per frame; the screen size is set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }

    public static class Input
    {
        internal struct Fed { internal int kind; internal Vector3 point; internal KeyCode key; }   // kind 0 press, 1 move, 2 release, 3 key
        static readonly Queue<Fed> fed = new Queue<Fed>();
        static bool held, down, up;
        static Vector3 lastPosition;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static bool touchSupported { get { return true; } }
        public static bool anyKeyDown { get { return down || keysDown.Count > 0; } }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }

        public static int touchCount { get { return held || up ? 1 : 0; } }
        public static Touch[] touches { get { return touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) }; } }
        public static Touch GetTouch(int index)
        {
            return new Touch
            {
                position = mousePosition, deltaPosition = mousePosition - lastPosition, tapCount = 1,
                phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : mousePosition != lastPosition ? TouchPhase.Moved : TouchPhase.Stationary
            };
        }

        internal static void Feed(int kind, Vector3 point, KeyCode key = KeyCode.None) { fed.Enqueue(new Fed { kind = kind, point = point, key = key }); }

        // Whether the pointer was pressed, moved or released in this frame (for the event system).
        internal static bool PointerMoved { get { return mousePosition != lastPosition; } }

        internal static void BeginFrame()
        {
            down = up = false;
            keysDown.Clear();
            lastPosition = mousePosition;
            if (fed.Count == 0) return;
            var e = fed.Dequeue();
            if (e.kind == 3) { keysDown.Add(e.key); return; }
            mousePosition = e.point;
            if (e.kind == 0) { down = held = true; lastPosition = e.point; }
            if (e.kind == 2) { up = true; held = false; }
        }

        internal static void Reset()
        {
            fed.Clear(); keysDown.Clear();
            held = down = up = false;
            mousePosition = lastPosition = Vector3.zero;
        }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public static class Screen
    {
        internal const int DefaultWidth = 1080, DefaultHeight = 1920;
        public static int width { get; private set; } = DefaultWidth;
        public static int height { get; private set; } = DefaultHeight;
        public static float dpi { get; set; } = 420f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
}
