// Stand-in for Unity's Input: one pointer (mouse button 0, also seen as touch 0) and keys, driven by the host between frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32,
        F = 102, G = 103, H = 104, J = 106, T = 116, U = 117, Y = 121,
        Mouse0 = 323
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Vector3 mouse;
        static Vector3 lastFramePosition;
        static int movedBeforeFrame = int.MinValue;
        static int downFrame = int.MinValue, upFrame = int.MinValue;
        static readonly Dictionary<KeyCode, int> keyFrames = new Dictionary<KeyCode, int>();
        static int seenFrame;

        /// Forgets the pointer and keys when the frame count went back (EnginePlayer.Reset).
        static void Sync()
        {
            if (Time.frameCount < seenFrame) { downFrame = upFrame = movedBeforeFrame = int.MinValue; keyFrames.Clear(); }
            seenFrame = Time.frameCount;
        }

        /// Stand-in hook for the host: the pointer goes down at the screen point; seen as "Down" during the next frame.
        public static void Press(Vector2 screen)
        {
            Sync();
            Move(screen);
            downFrame = Math.Max(Time.frameCount + 1, upFrame + 1);
        }
        /// Stand-in hook for the host: the pointer moves to the screen point.
        public static void Move(Vector2 screen)
        {
            Sync();
            if (movedBeforeFrame != Time.frameCount + 1) { lastFramePosition = mouse; movedBeforeFrame = Time.frameCount + 1; }
            mouse = new Vector3(screen.x, screen.y, 0f);
        }
        /// Stand-in hook for the host: the pointer goes up; seen as "Up" during the next frame (after the press's frame).
        public static void Release() { Sync(); upFrame = Math.Max(Time.frameCount + 1, downFrame + 1); }
        /// Stand-in hook for the host: the key is pressed and released; seen as down during the next frame.
        public static void PressKey(KeyCode key) { Sync(); keyFrames[key] = Time.frameCount + 1; }

        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButtonDown(int button) { Sync(); return button == 0 && Time.frameCount == downFrame; }
        public static bool GetMouseButtonUp(int button) { Sync(); return button == 0 && Time.frameCount == upFrame; }
        public static bool GetMouseButton(int button)
        {
            Sync();
            return button == 0 && downFrame != int.MinValue && Time.frameCount >= downFrame && (upFrame < downFrame || Time.frameCount < upFrame);
        }

        public static bool GetKeyDown(KeyCode key) { Sync(); return keyFrames.TryGetValue(key, out int f) && f == Time.frameCount; }
        public static bool GetKey(KeyCode key) { return GetKeyDown(key); }

        /// The pointer seen as one touch while it is down and in the frame it goes up.
        public static int touchCount { get { return GetMouseButton(0) || GetMouseButtonUp(0) ? 1 : 0; } }
        public static Touch GetTouch(int index)
        {
            if (index != 0 || touchCount == 0) throw new ArgumentException("Index out of bounds.");
            bool began = GetMouseButtonDown(0);
            Vector2 delta = began || movedBeforeFrame != Time.frameCount ? Vector2.zero : (Vector2)(mouse - lastFramePosition);
            TouchPhase phase = began ? TouchPhase.Began : GetMouseButtonUp(0) ? TouchPhase.Ended : delta != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { fingerId = 0, position = mouse, deltaPosition = delta, phase = phase };
        }
        public static Touch[] touches { get { return touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) }; } }
    }
}
