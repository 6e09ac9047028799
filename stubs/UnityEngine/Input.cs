// Stand-in for the engine's Input (UnityEngine): mouse and keys as set by the host through EngineHost.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static Vector3 hostMouse;
        static bool hostDown, down, wasDown;
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> thisFrame = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return hostMouse; } }
        /// <summary>
        /// Only button 0 is tracked here, so buttons 1 and 2 always read false, unlike Unity, which
        /// reports all three.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !down && wasDown; }
        public static bool GetKeyDown(KeyCode key) { return thisFrame.Contains(key); }

        internal static void SetMouse(Vector3 p, bool buttonDown) { hostMouse = p; hostDown = buttonDown; }
        internal static void Press(KeyCode key) { pressed.Add(key); }

        internal static void BeginFrame()
        {
            wasDown = down;
            down = hostDown;
            thisFrame.Clear();
            thisFrame.UnionWith(pressed);
            pressed.Clear();
        }

        internal static void Reset()
        {
            hostMouse = Vector3.zero;
            hostDown = down = wasDown = false;
            pressed.Clear();
            thisFrame.Clear();
        }
    }

    // The on-screen keyboard never shows here.
    public class TouchScreenKeyboard
    {
        public static bool visible { get { return false; } }
    }
}
