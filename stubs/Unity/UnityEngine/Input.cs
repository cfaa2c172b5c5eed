// Stand-in for UnityEngine.Input, KeyCode, Touch, Screen, Resolution and Cursor. The host (the Player
// or a test) sets the input state with Input.SetKey/SetMouseButton/SetMousePosition/SetAxis/SetMouseOver; the
// frame loop clears the per-frame parts (Down, Up, axes) after each frame. Screen keeps its values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Tab = 9, Return = 13, UpArrow = 273, DownArrow = 274, KeypadEnter = 271 }

    public struct Touch
    {
        public int fingerId { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly bool[] mouse = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => mouseDown[button];
        public static bool GetMouseButtonUp(int button) => mouseUp[button];
        /// <summary>The pointer starts at the centre of the screen.</summary>
        public static Vector3 mousePosition { get; private set; } = new Vector3(640, 360, 0);
        /// <summary>"Mouse X", "Mouse Y", "Mouse ScrollWheel": this frame's movement, as set by the host.</summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
        /// <summary>No touch screen here.</summary>
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");

        // Host side.
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            else if (!pressed) held.Remove(key);
        }
        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && !mouse[button]) mouseDown[button] = true;
            else if (!pressed && mouse[button]) mouseUp[button] = true;
            mouse[button] = pressed;
        }
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        /// <summary>The object under the pointer (what Unity's raycast would hit; there are no colliders here):
        /// it gets OnMouseEnter/Exit/Down/Up from the frame loop. Null: nothing.</summary>
        public static void SetMouseOver(GameObject target) => MouseOver = target;
        internal static GameObject MouseOver;

        /// <summary>Called by the frame loop after each frame: key Down, button Down/Up and the axes last one frame.</summary>
        internal static void EndFrame()
        {
            down.Clear(); axes.Clear();
            Array.Clear(mouseDown, 0, 3); Array.Clear(mouseUp, 0, 3);
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; }
        /// <summary>The monitor's mode.</summary>
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
