// Stands in for the Unity engine: Input, fed by the player with the person's keys and mouse.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static bool mouseDown;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

        /// <summary>"Horizontal" from the left and right arrows, "Vertical" from up and down.</summary>
        public static float GetAxis(string axisName)
        {
            if (axisName == "Horizontal") return (GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) ? 1f : 0f);
            if (axisName == "Vertical") return (GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) ? 1f : 0f);
            throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        internal static void Press(KeyCode key) { down.Add(key); }
        internal static void Hold(KeyCode key, bool value) { if (value) held.Add(key); else held.Remove(key); }
        internal static void PressMouse() { mouseDown = true; }

        internal static void EndFrame()
        {
            down.Clear();
            mouseDown = false;
        }
    }
}
