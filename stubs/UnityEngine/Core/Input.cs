// Stand-in for the Unity engine (UnityEngine.Input, Touch, TouchPhase, KeyCode, DeviceOrientation): touches and mouse fed by EngineHost for each frame; no key is pressed.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Escape = 27 }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static List<Touch> _touches = new List<Touch>();
        internal static readonly List<Touch> _queued = new List<Touch>();
        static bool _mouse, _mouseDown, _mouseUp;

        public static int touchCount => _touches.Count;
        public static Touch GetTouch(int index) => _touches[index];
        public static Touch[] touches => _touches.ToArray();
        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int button) => button == 0 && _mouse;
        public static bool GetMouseButtonDown(int button) => button == 0 && _mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && _mouseUp;
        /// <summary>
        /// Every key reads as not released here; Unity reports the real keyboard state.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) => false;
        /// <summary>
        /// Every axis reads 0 here, whatever its name; Unity throws for an axis that is not set up
        /// in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;
        /// <summary>
        /// These are fixed values: the device always reads as still, held upright and in portrait,
        /// unlike Unity's live readings.
        /// </summary>
        public static Vector3 acceleration => new Vector3(0f, -1f, 0f);
        public static DeviceOrientation deviceOrientation => DeviceOrientation.Portrait;

        // Start of a frame: held fingers become Stationary, ended ones go, the queued events apply; finger 0 is also the mouse.
        internal static void BeginFrame()
        {
            var next = new List<Touch>();
            foreach (Touch t in _touches)
                if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                    next.Add(new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary });
            foreach (Touch q in _queued)
            {
                int i = next.FindIndex(t => t.fingerId == q.fingerId);
                Touch n = q;
                if (i < 0) next.Add(n);
                else { n.deltaPosition = q.position - next[i].position; next[i] = n; }
            }
            _queued.Clear();
            _touches = next;
            int f = _touches.FindIndex(t => t.fingerId == 0);
            _mouseDown = f >= 0 && _touches[f].phase == TouchPhase.Began;
            _mouseUp = f >= 0 && (_touches[f].phase == TouchPhase.Ended || _touches[f].phase == TouchPhase.Canceled);
            _mouse = f >= 0 && !_mouseUp;
            if (f >= 0) mousePosition = new Vector3(_touches[f].position.x, _touches[f].position.y, 0f);
        }

        internal static void Reset()
        {
            _touches.Clear();
            _queued.Clear();
            _mouse = _mouseDown = _mouseUp = false;
            mousePosition = Vector3.zero;
        }
    }
}
