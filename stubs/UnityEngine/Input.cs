// Stand-in for Unity's engine (headless): Input, fed by Host.SetPointer / Host.PressKey.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only these five keys exist in this stub, while Unity's KeyCode names every key, mouse button
    /// and joystick button.
    /// </summary>
    public enum KeyCode { None, Backspace, Return, Escape, Space }

    public static class Input
    {
        static readonly Queue<(Vector3 pos, bool pressed)> s_PointerQueue = new Queue<(Vector3, bool)>();
        static readonly Queue<KeyCode> s_KeyQueue = new Queue<KeyCode>();
        static readonly HashSet<KeyCode> s_KeysHeld = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
        static bool s_Pressed, s_Down, s_Up;
        static Vector3 s_Position;

        public static Vector3 mousePosition => s_Position;
        /// <summary>
        /// Only button 0 is tracked here, so buttons 1 and 2 always read false. Unity reports the
        /// right and middle mouse buttons on those numbers.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && s_Pressed;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_Up;
        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);

        internal static void QueuePointer(Vector3 screenPosition, bool pressed) => s_PointerQueue.Enqueue((screenPosition, pressed));
        internal static void QueueKey(KeyCode key) => s_KeyQueue.Enqueue(key);

        /// <summary>Applies queued input: at most one button change per frame, so "down" and "up" each last exactly one frame.</summary>
        internal static void BeginFrame()
        {
            s_Down = s_Up = false;
            while (s_PointerQueue.Count > 0)
            {
                var (pos, pressed) = s_PointerQueue.Peek();
                if (pressed != s_Pressed)
                {
                    if (s_Down || s_Up) break;
                    s_Pressed = pressed;
                    if (pressed) s_Down = true; else s_Up = true;
                }
                s_Position = pos;
                s_PointerQueue.Dequeue();
            }

            s_KeysDown.Clear();
            s_KeysUp.Clear();
            foreach (KeyCode k in s_KeysHeld) s_KeysUp.Add(k);
            s_KeysHeld.Clear();
            while (s_KeyQueue.Count > 0)
            {
                KeyCode k = s_KeyQueue.Peek();
                if (s_KeysUp.Contains(k) || s_KeysDown.Contains(k)) break;
                s_KeyQueue.Dequeue();
                s_KeysDown.Add(k);
                s_KeysHeld.Add(k);
            }
        }

        internal static void Reset()
        {
            s_PointerQueue.Clear();
            s_KeyQueue.Clear();
            s_KeysHeld.Clear();
            s_KeysDown.Clear();
            s_KeysUp.Clear();
            s_Pressed = s_Down = s_Up = false;
            s_Position = Vector3.zero;
        }
    }
}
