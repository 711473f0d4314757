// Stand-in for the standard assets' cross-platform input (UnityStandardAssets.CrossPlatformInput):
// virtual buttons and axes that a host presses, releases and sets; a button is "down" only in the
// frame it was pressed.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, int> pressedInFrame = new Dictionary<string, int>();
        static readonly HashSet<string> held = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        static CrossPlatformInputManager()
        {
            EngineLoop.OnReset(() => { pressedInFrame.Clear(); held.Clear(); axes.Clear(); });
        }

        // The frame scripts run next: this one while a frame runs, otherwise the coming one.
        static int ScriptFrame { get { return EngineLoop.InFrame ? EngineLoop.FrameCount : EngineLoop.FrameCount + 1; } }

        /// <summary>True in the frame the button was pressed.</summary>
        public static bool GetButtonDown(string name)
        {
            return pressedInFrame.TryGetValue(name, out int frame) && frame == EngineLoop.FrameCount;
        }

        /// <summary>True while the button is held.</summary>
        public static bool GetButton(string name)
        {
            return held.Contains(name);
        }

        public static float GetAxis(string name)
        {
            return axes.TryGetValue(name, out float value) ? value : 0f;
        }

        /// <summary>Stand-in host call: presses the button (down in the frame scripts run next).</summary>
        public static void SetButtonDown(string name)
        {
            if (held.Add(name)) pressedInFrame[name] = ScriptFrame;
        }

        /// <summary>Stand-in host call: releases the button.</summary>
        public static void SetButtonUp(string name)
        {
            held.Remove(name);
        }

        /// <summary>Stand-in host call: sets the axis value.</summary>
        public static void SetAxis(string name, float value)
        {
            axes[name] = value;
        }
    }
}
