// Stands in for the Unity engine's Input: keys and mouse as the host or a test sets them (SetKey, PressKey, SetMouse, ClickMouse are the stand-in's own).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, bool> s_Next = new Dictionary<KeyCode, bool>();
        static readonly HashSet<KeyCode> s_Taps = new HashSet<KeyCode>();
        static Vector3 s_Mouse, s_NextMouse;

        // Stand-in API: the state of a key (or KeyCode.Mouse0..2) from the next frame on.
        public static void SetKey(KeyCode key, bool down) => s_Next[key] = down;
        // Stand-in API: a key pressed for the next frame and released the frame after.
        public static void PressKey(KeyCode key) { s_Next[key] = true; s_Taps.Add(key); }
        public static void SetMouse(bool down, Vector3 position) { s_Next[KeyCode.Mouse0] = down; s_NextMouse = position; }
        public static void ClickMouse(Vector3 position) { s_NextMouse = position; PressKey(KeyCode.Mouse0); }

        internal static void NextFrame()
        {
            s_Down.Clear(); s_Up.Clear();
            foreach (var pair in s_Next)
            {
                if (pair.Value && s_Held.Add(pair.Key)) s_Down.Add(pair.Key);
                if (!pair.Value && s_Held.Remove(pair.Key)) s_Up.Add(pair.Key);
            }
            s_Next.Clear();
            foreach (var k in s_Taps) s_Next[k] = false;
            s_Taps.Clear();
            s_Mouse = s_NextMouse;
        }
        internal static void Reset() { s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Next.Clear(); s_Taps.Clear(); s_Mouse = s_NextMouse = Vector3.zero; }

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static Vector3 mousePosition => s_Mouse;
    }
}
