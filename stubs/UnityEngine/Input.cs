// Stand-in for the Unity engine (UnityEngine): Input (keys, mouse, touches set by the start and tests through PressKey/ReleaseKey/SetMouse/SetTouches), KeyCode, Touch, TouchPhase.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static bool mouseHeld, mouseDown, mouseUp;
        static readonly List<Touch> touchList = new List<Touch>();

        static Input() { Engine.Resetting += Reset; }

        static void Reset()
        {
            held.Clear(); down.Clear(); touchList.Clear();
            mouseHeld = mouseDown = mouseUp = false;
            mousePosition = Vector3.zero;
        }

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => touchList.Count;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static Touch GetTouch(int index) => touchList[index];

        // The stand-in's own controls (not Unity API): what the start's typed commands and the tests press.
        public static void PressKey(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        public static void ReleaseKey(KeyCode key) => held.Remove(key);

        public static void SetMouse(Vector2 position, bool pressed)
        {
            mousePosition = new Vector3(position.x, position.y, 0f);
            if (pressed && !mouseHeld) mouseDown = true;
            if (!pressed && mouseHeld) mouseUp = true;
            mouseHeld = pressed;
        }

        public static void SetTouches(params Touch[] touches)
        {
            touchList.Clear();
            touchList.AddRange(touches);
        }

        // Called by the player loop at the end of every frame: Down flags last one frame, touches
        // that ended are gone and the others stand still until the next SetTouches.
        internal static void EndFrame()
        {
            down.Clear();
            mouseDown = mouseUp = false;
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
                touchList[i] = new Touch { position = touchList[i].position, deltaPosition = Vector2.zero, phase = TouchPhase.Stationary };
        }
    }
}
