// Stand-in for the Unity engine (not Unity's code): the legacy Input manager fed by the host, and KeyCode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> frameHeld = new HashSet<KeyCode>(), frameDown = new HashSet<KeyCode>();
        static float horizontal, vertical;

        // Host side: events between frames take effect in the next frame.
        internal static void Press(KeyCode key) { if (held.Add(key)) pressed.Add(key); }
        internal static void Release(KeyCode key) => held.Remove(key);

        internal static void NewFrame()
        {
            frameDown = new HashSet<KeyCode>(pressed);
            frameHeld = new HashSet<KeyCode>(held);
            frameHeld.UnionWith(frameDown);
            pressed.Clear();
            // Keyboard axes move towards the pressed direction at 3 units/s, snapping through zero on reversal.
            float dt = Time.unscaledDeltaTime;
            horizontal = Smooth(horizontal, Raw(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow), dt);
            vertical = Smooth(vertical, Raw(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow), dt);
        }

        internal static void Reset()
        {
            held.Clear(); pressed.Clear();
            frameHeld.Clear(); frameDown.Clear();
            horizontal = vertical = 0f;
        }

        static float Raw(KeyCode pos, KeyCode pos2, KeyCode neg, KeyCode neg2)
            => (frameHeld.Contains(pos) || frameHeld.Contains(pos2) ? 1f : 0f) - (frameHeld.Contains(neg) || frameHeld.Contains(neg2) ? 1f : 0f);

        static float Smooth(float current, float target, float dt)
        {
            if (target != 0f && current != 0f && Math.Sign(target) != Math.Sign(current)) current = 0f;
            float step = 3f * dt;
            return Math.Abs(target - current) <= step ? target : current + Math.Sign(target - current) * step;
        }

        public static bool GetKey(KeyCode key) => frameHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => frameDown.Contains(key);

        /// <summary>
        /// "Mouse X" and "Mouse Y" always give 0 in this stub, whereas Unity returns the mouse
        /// movement for the frame.
        /// </summary>
        public static float GetAxis(string axisName) => axisName switch
        {
            "Horizontal" => horizontal,
            "Vertical" => vertical,
            "Mouse X" => 0f,
            "Mouse Y" => 0f,
            _ => throw new ArgumentException($"Input Axis {axisName} is not setup."),
        };

        /// <summary>
        /// Mouse axes throw here, while Unity's GetAxisRaw also answers "Mouse X" and "Mouse Y".
        /// </summary>
        public static float GetAxisRaw(string axisName) => axisName switch
        {
            "Horizontal" => Raw(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow),
            "Vertical" => Raw(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow),
            _ => throw new ArgumentException($"Input Axis {axisName} is not setup."),
        };

        /// <summary>
        /// Only "Jump" is set up here, while Unity's default Input Manager also defines buttons
        /// such as Fire1, Submit and Cancel.
        /// </summary>
        static KeyCode[] Button(string name) => name switch
        {
            "Jump" => new[] { KeyCode.Space },
            _ => throw new ArgumentException($"Input Button {name} is not setup."),
        };

        public static bool GetButtonDown(string buttonName) => Array.Exists(Button(buttonName), GetKeyDown);

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    }

    public enum KeyCode
    {
        Escape = 27, Space = 32,
        A = 97, C = 99, D = 100, E = 101, S = 115, W = 119,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        LeftShift = 304,
        Mouse0 = 323,
    }
}
