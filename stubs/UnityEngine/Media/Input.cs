// Stand-in for UnityEngine's Input (Unity can't be had here): keys, mouse buttons, named buttons and axes set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    // Host side: SetKey/SetMouseButton/SetButton/SetAxis and mousePosition feed the state. A change seen as
    // Down or Up stays so until the next EndFrame (called by Engine.Step at the end of each frame), so a
    // change made between frames reads as Down/Up during exactly the next Step. Axes keep their value until
    // the host sets them again; named buttons ("Fire1"...) and axes are not tied to keys or the mouse.
    public static class Input
    {
        private static readonly InputStates<KeyCode> keys = new InputStates<KeyCode>();
        private static readonly InputStates<int> mouseButtons = new InputStates<int>();
        private static readonly InputStates<string> buttons = new InputStates<string>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key)
        {
            return keys.Held(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Down(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return keys.Up(key);
        }

        public static bool GetMouseButton(int button)
        {
            return mouseButtons.Held(button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return mouseButtons.Down(button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return mouseButtons.Up(button);
        }

        public static bool GetButton(string buttonName)
        {
            return buttons.Held(buttonName);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return buttons.Down(buttonName);
        }

        public static bool GetButtonUp(string buttonName)
        {
            return buttons.Up(buttonName);
        }

        public static float GetAxis(string axisName)
        {
            return axes.GetValueOrDefault(axisName);
        }

        // Host hook: presses (true) or releases (false) a key.
        public static void SetKey(KeyCode key, bool down)
        {
            keys.Set(key, down);
        }

        // Host hook: presses or releases mouse button 0 (left), 1 (right) or 2 (middle).
        public static void SetMouseButton(int button, bool down)
        {
            mouseButtons.Set(button, down);
        }

        // Host hook: presses or releases a named button such as "Fire1".
        public static void SetButton(string name, bool down)
        {
            buttons.Set(name, down);
        }

        // Host hook: sets a named axis such as "Horizontal" or "Mouse X"; it keeps the value until set again.
        public static void SetAxis(string name, float value)
        {
            axes[name] = value;
        }

        // Called by Engine.Step at the end of each frame: the Down/Up of this frame are over.
        public static void EndFrame()
        {
            keys.EndFrame();
            mouseButtons.EndFrame();
            buttons.EndFrame();
        }

        // Releases everything and clears the axes and the mouse position.
        public static void Reset()
        {
            keys.Clear();
            mouseButtons.Clear();
            buttons.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
        }

        private sealed class InputStates<T>
        {
            private readonly HashSet<T> held = new HashSet<T>();
            private readonly HashSet<T> down = new HashSet<T>();
            private readonly HashSet<T> up = new HashSet<T>();

            public bool Held(T id)
            {
                return held.Contains(id);
            }

            public bool Down(T id)
            {
                return down.Contains(id);
            }

            public bool Up(T id)
            {
                return up.Contains(id);
            }

            public void Set(T id, bool pressed)
            {
                if (pressed && held.Add(id))
                {
                    down.Add(id);
                }
                else if (!pressed && held.Remove(id))
                {
                    up.Add(id);
                }
            }

            public void EndFrame()
            {
                down.Clear();
                up.Clear();
            }

            public void Clear()
            {
                held.Clear();
                EndFrame();
            }
        }
    }
}
