// Part of the Unity engine stand-in: Input for the current frame, set by the device stand-in (host) and tests.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    }

    // Down/up events and touches last one frame (cleared after it); held keys, held buttons and the mouse
    // position stay until set again. Reset clears everything.
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>();
        static readonly bool[] s_MouseHeld = new bool[3], s_MouseDown = new bool[3], s_MouseUp = new bool[3];
        static Touch[] s_Touches = new Touch[0];

        static Input()
        {
            Engine.AfterUpdate += EndFrame;
            Engine.ResetHooks += Clear;
        }

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);

        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && s_MouseHeld[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && s_MouseDown[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && s_MouseUp[button];

        public static int touchCount => s_Touches.Length;
        public static Touch GetTouch(int index) => s_Touches[index];
        public static Touch[] touches => (Touch[])s_Touches.Clone();

        // ---- the device stand-in's side ----

        // a key pressed this frame (and held until SetKey(key, false))
        public static void SetKeyDown(KeyCode key) { s_Down.Add(key); s_Held.Add(key); }

        // a key held (true) or released (false)
        public static void SetKey(KeyCode key, bool held)
        {
            if (held) s_Held.Add(key);
            else s_Held.Remove(key);
        }

        // the mouse (left button) this frame: where it is, whether it went down, came up, is held
        public static void SetMouse(Vector3 position, bool down, bool up, bool held)
        {
            mousePosition = position;
            s_MouseDown[0] = down;
            s_MouseUp[0] = up;
            s_MouseHeld[0] = held;
        }

        // the touches of this frame
        public static void SetTouches(params Touch[] touches) => s_Touches = touches != null ? (Touch[])touches.Clone() : new Touch[0];

        static void EndFrame()
        {
            s_Down.Clear();
            for (int i = 0; i < 3; i++) { s_MouseDown[i] = false; s_MouseUp[i] = false; }
            s_Touches = new Touch[0];
        }

        public static void Clear()
        {
            EndFrame();
            s_Held.Clear();
            for (int i = 0; i < 3; i++) s_MouseHeld[i] = false;
            mousePosition = Vector3.zero;
        }
    }
}
