// Stand-in for the Unity engine (not Unity's code): the legacy Input manager fed by the host, and KeyCode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
        static HashSet<KeyCode> frameHeld = new HashSet<KeyCode>(), frameDown = new HashSet<KeyCode>(), frameUp = new HashSet<KeyCode>();
        static float moveX, moveY, mouseX, mouseY, horizontal, vertical;
        static Vector3 s_MousePosition;

        // Host side: events between frames take effect in the next frame.
        internal static void Press(KeyCode key) { if (held.Add(key)) pressed.Add(key); }
        internal static void Release(KeyCode key) { if (held.Remove(key)) released.Add(key); }
        internal static void Move(float dx, float dy)
        {
            moveX += dx;
            moveY += dy;
            s_MousePosition = new Vector3(s_MousePosition.x + dx, s_MousePosition.y + dy, 0f);
        }

        internal static void NewFrame()
        {
            frameDown = new HashSet<KeyCode>(pressed);
            frameUp = new HashSet<KeyCode>(released);
            frameHeld = new HashSet<KeyCode>(held);
            frameHeld.UnionWith(frameDown);
            pressed.Clear();
            released.Clear();
            mouseX = moveX;
            mouseY = moveY;
            moveX = moveY = 0f;
            // Keyboard axes move towards the pressed direction at 3 units/s, snapping through zero on reversal.
            float dt = Time.unscaledDeltaTime;
            horizontal = Smooth(horizontal, Raw(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow), dt);
            vertical = Smooth(vertical, Raw(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow), dt);
        }

        internal static void Reset()
        {
            held.Clear(); pressed.Clear(); released.Clear();
            frameHeld.Clear(); frameDown.Clear(); frameUp.Clear();
            moveX = moveY = mouseX = mouseY = horizontal = vertical = 0f;
            s_MousePosition = new Vector3(0f, 0f, 0f);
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
        public static bool GetKeyUp(KeyCode key) => frameUp.Contains(key);

        public static float GetAxis(string axisName) => axisName switch
        {
            "Horizontal" => horizontal,
            "Vertical" => vertical,
            "Mouse X" => mouseX,
            "Mouse Y" => mouseY,
            _ => throw new ArgumentException($"Input Axis {axisName} is not setup."),
        };

        public static float GetAxisRaw(string axisName) => axisName switch
        {
            "Horizontal" => Raw(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow),
            "Vertical" => Raw(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow),
            "Mouse X" => mouseX,
            "Mouse Y" => mouseY,
            _ => throw new ArgumentException($"Input Axis {axisName} is not setup."),
        };

        static KeyCode[] Button(string name) => name switch
        {
            "Jump" => new[] { KeyCode.Space },
            "Fire1" => new[] { KeyCode.Mouse0, KeyCode.LeftControl },
            "Submit" => new[] { KeyCode.Return },
            "Cancel" => new[] { KeyCode.Escape },
            _ => throw new ArgumentException($"Input Button {name} is not setup."),
        };

        public static bool GetButton(string buttonName) => Array.Exists(Button(buttonName), GetKey);
        public static bool GetButtonDown(string buttonName) => Array.Exists(Button(buttonName), GetKeyDown);
        public static bool GetButtonUp(string buttonName) => Array.Exists(Button(buttonName), GetKeyUp);

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        public static Vector3 mousePosition => s_MousePosition;
        public static int touchCount => 0;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock = 301, ScrollLock = 302,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        RightCommand = 309, LeftCommand = 310, LeftWindows = 311, RightWindows = 312,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }
}
