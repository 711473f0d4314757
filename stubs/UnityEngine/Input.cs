// Stand-in for UnityEngine.Input, KeyCode, Touch and TouchPhase: no devices; the host (example or test)
// sets keys, buttons, axes, touches, the mouse position and the accelerometer, and the scripts read them.
// A key is "down" or "up" only during the frame after the one in which its state was set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        struct KeyState { public bool down; public int changedFrame; }

        static readonly Dictionary<KeyCode, KeyState> keys = new Dictionary<KeyCode, KeyState>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Touch[] currentTouches = new Touch[0];

        static Input() { EngineLoop.OnReset(Clear); }

        static void Clear()
        {
            keys.Clear();
            axes.Clear();
            currentTouches = new Touch[0];
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
        }

        // ---- host setters (stand-in only) ----
        /// <summary>Presses or releases a key; GetKeyDown/GetKeyUp report it during the next frame.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            keys.TryGetValue(key, out KeyState state);
            if (state.down == down) return;
            keys[key] = new KeyState { down = down, changedFrame = EngineLoop.FrameCount + 1 };
        }
        /// <summary>Sets an axis value (-1..1); while unset, "Horizontal" and "Vertical" follow the A/D/W/S and arrow keys.</summary>
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }

        // ---- reading ----
        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }

        public static Touch[] touches { get { return (Touch[])currentTouches.Clone(); } set { currentTouches = value != null ? (Touch[])value.Clone() : new Touch[0]; } }
        public static int touchCount { get { return currentTouches.Length; } }
        public static Touch GetTouch(int index) { return currentTouches[index]; }

        public static float GetAxis(string axisName)
        {
            if (axes.TryGetValue(axisName, out float value)) return value;
            switch (axisName)
            {
                case "Horizontal": return KeyAxis(KeyCode.D, KeyCode.RightArrow) - KeyAxis(KeyCode.A, KeyCode.LeftArrow);
                case "Vertical": return KeyAxis(KeyCode.W, KeyCode.UpArrow) - KeyAxis(KeyCode.S, KeyCode.DownArrow);
                // An unknown axis name gives 0 in this stub, whereas Unity throws an
                // ArgumentException for an axis not set up in the Input Manager.
                default: return 0f;
            }
        }
        /// <summary>
        /// Raw and smoothed values are the same here, while Unity's GetAxis eases keyboard input
        /// toward its target over several frames and GetAxisRaw jumps at once.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        static float KeyAxis(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }

        public static bool GetKey(KeyCode key) { return keys.TryGetValue(key, out KeyState s) && s.down; }
        public static bool GetKeyDown(KeyCode key) { return keys.TryGetValue(key, out KeyState s) && s.down && s.changedFrame == EngineLoop.FrameCount; }
        public static bool GetKeyUp(KeyCode key) { return keys.TryGetValue(key, out KeyState s) && !s.down && s.changedFrame == EngineLoop.FrameCount; }
        public static bool GetKey(string name) { return GetKey(KeyByName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyByName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyByName(name)); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        // Key names as scripts write them: "a".."z", "space", "escape", "return", "up", "down", "left", "right".
        static KeyCode KeyByName(string name)
        {
            // Only single letters, the names below and the three mouse buttons are known here, so
            // other names Unity accepts, such as "left shift" or "1", throw in this stub.
            string n = (name ?? "").Trim().ToLowerInvariant();
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
            switch (n)
            {
                case "space": return KeyCode.Space;
                case "escape": return KeyCode.Escape;
                case "return": return KeyCode.Return;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "mouse 0": return KeyCode.Mouse0;
                case "mouse 1": return KeyCode.Mouse1;
                case "mouse 2": return KeyCode.Mouse2;
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }
}
