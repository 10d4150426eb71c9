// Stand-in for UnityEngine.Input (not Unity's code): no device; a host or test presses and
// releases keys with PressKey/ReleaseKey, which take effect from the next frame on.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        A = 97, D = 100, W = 119,
        UpArrow = 273, RightArrow = 275, LeftArrow = 276
    }

    public static class Input
    {
        static HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
        static HashSet<KeyCode> _pressNext = new HashSet<KeyCode>(), _releaseNext = new HashSet<KeyCode>();

        public static void PressKey(KeyCode key) { _pressNext.Add(key); }
        public static void ReleaseKey(KeyCode key) { _releaseNext.Add(key); }

        /// <summary>
        /// Unity reads the real keyboard here; this stub reports only presses queued by PressKey
        /// and latched by the last NextFrame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }

        internal static void NextFrame()
        {
            _down.Clear(); _up.Clear();
            foreach (KeyCode k in _pressNext) if (_held.Add(k)) _down.Add(k);
            foreach (KeyCode k in _releaseNext) if (_held.Remove(k)) _up.Add(k);
            _pressNext.Clear(); _releaseNext.Clear();
        }

        internal static void Reset()
        {
            _held.Clear(); _down.Clear(); _up.Clear(); _pressNext.Clear(); _releaseNext.Clear();
        }
    }
}
