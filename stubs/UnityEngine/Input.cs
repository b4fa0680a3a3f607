// Stand-in for the Unity engine: Input (mouse button 0 and keys set by the host; no touches), KeyCode, Touch.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keys and mouse button 0 change only through the host; a change is queued and shows in
    /// GetKeyDown or GetKeyUp from BeginFrame until EndFrame clears it, and touchCount is 0 here,
    /// unlike Unity on a touch device.
    /// </summary>
    public enum KeyCode
    {
        Escape = 27, RightArrow = 275, LeftArrow = 276, Mouse0 = 323
    }

    public enum TouchPhase
    {
        Began, Ended, Canceled
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> vHeld = new HashSet<KeyCode>();
        // Changes since the last frame, answered by GetKeyDown/GetKeyUp during the next frame.
        private static readonly HashSet<KeyCode> vPendingDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> vPendingUp = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> vDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> vUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int parIndex)
        {
            throw new ArgumentException("Index out of bounds: no touch " + parIndex);
        }

        public static bool GetKey(KeyCode parKey) { return vHeld.Contains(parKey); }
        public static bool GetKeyDown(KeyCode parKey) { return vDown.Contains(parKey); }
        public static bool GetKeyUp(KeyCode parKey) { return vUp.Contains(parKey); }

        public static bool GetMouseButton(int parButton) { return GetKey(KeyCode.Mouse0 + parButton); }
        public static bool GetMouseButtonDown(int parButton) { return GetKeyDown(KeyCode.Mouse0 + parButton); }
        public static bool GetMouseButtonUp(int parButton) { return GetKeyUp(KeyCode.Mouse0 + parButton); }

        internal static void SetMouse(Vector3 parPosition, bool parPressed)
        {
            mousePosition = parPosition;
            SetKey(KeyCode.Mouse0, parPressed);
        }

        internal static void SetKey(KeyCode parKey, bool parPressed)
        {
            if (parPressed && vHeld.Add(parKey))
            {
                vPendingDown.Add(parKey);
            }
            else if (!parPressed && vHeld.Remove(parKey))
            {
                vPendingUp.Add(parKey);
            }
        }

        internal static void BeginFrame()
        {
            vDown.UnionWith(vPendingDown);
            vUp.UnionWith(vPendingUp);
            vPendingDown.Clear();
            vPendingUp.Clear();
        }

        internal static void EndFrame()
        {
            vDown.Clear();
            vUp.Clear();
        }

        internal static void Reset()
        {
            vHeld.Clear();
            vPendingDown.Clear();
            vPendingUp.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }
}
