// Stand-ins for UnityEngine.Input, Touch, TouchPhase and Screen (Unity engine, not available here). Input reads
// what the host part sets between frames, as the device would report it:
//   Input.SetTouches(touches...)        the touches (position, deltaPosition, phase) until set again
//   Input.mousePosition = p             the pointer position
//   Input.SetMouseButton(button, held)  a mouse button
//   Input.SetButton(name, held)         a virtual (gamepad) button
//   Input.SetAxis(name, value)          a virtual axis, read raw
//   Input.acceleration = a              the accelerometer, in g (zero, as on a device without one, until set)
//   Screen.width, Screen.height         the screen size in pixels (1920x1080 until set)
// GetButtonDown/Up and GetMouseButtonDown/Up are true during the one frame that follows the change (the current
// frame when set from inside a frame). EngineHost.Reset clears all of it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly Dictionary<object, (bool held, int frame)> s_Buttons = new Dictionary<object, (bool, int)>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        private static Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }
        public static int touchCount => s_Touches.Length;
        public static Touch GetTouch(int index) => s_Touches[index];

        public static void SetTouches(params Touch[] touches) => s_Touches = touches;
        public static void SetMouseButton(int button, bool held) => Set(button, held);
        public static void SetButton(string buttonName, bool held) => Set(buttonName, held);
        public static void SetAxis(string axisName, float value) => s_Axes[axisName] = value;

        public static bool GetMouseButton(int button) => Held(button);
        public static bool GetMouseButtonDown(int button) => Changed(button, true);
        public static bool GetMouseButtonUp(int button) => Changed(button, false);
        public static bool GetButtonDown(string buttonName) => Changed(buttonName, true);
        public static bool GetButtonUp(string buttonName) => Changed(buttonName, false);
        public static float GetAxisRaw(string axisName) => s_Axes.TryGetValue(axisName, out var value) ? value : 0f;

        private static void Set(object key, bool held)
        {
            if (Held(key) != held) s_Buttons[key] = (held, Time.frameCount + (EngineHost.InFrame ? 0 : 1));
        }

        private static bool Held(object key) => s_Buttons.TryGetValue(key, out var state) && state.held;

        private static bool Changed(object key, bool held) =>
            s_Buttons.TryGetValue(key, out var state) && state.held == held && state.frame == Time.frameCount;

        internal static void Reset()
        {
            s_Buttons.Clear();
            s_Axes.Clear();
            s_Touches = new Touch[0];
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
            Screen.width = 1920;
            Screen.height = 1080;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }
}
