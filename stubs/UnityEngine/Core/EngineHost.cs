// Stand-in for the Unity engine's player loop: the frame driver the host and the tests call (not a Unity type).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Simulated seconds per frame.</summary>
        public static float FrameTime = 1f / 30f;
        /// <summary>Builds a scene by name for SceneManager.LoadScene (set by the host).</summary>
        public static Action<string> SceneBuilder;
        /// <summary>The folder Resources.Load reads; a test may point it elsewhere.</summary>
        public static string ResourcesPath = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>Exceptions thrown by the game's callbacks (each also logged by Debug.LogException); the frame goes on, as in the engine.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> _invokes = new List<Invocation>();
        internal static readonly List<(Object obj, float at)> _destroyQueue = new List<(Object, float)>();
        internal static readonly List<(string name, LoadSceneMode mode)> _pendingScenes = new List<(string, LoadSceneMode)>();
        internal static bool _atEndOfFrame;

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        /// <summary>Destroys every object at once and sets time, input and loaded resources back to the start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in LiveObjects())
                if (go.transform._parent == null) DestroyNow(go);
            _objects.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _destroyQueue.Clear();
            _pendingScenes.Clear();
            Time._time = Time._unscaledTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Input.Reset();
            Resources._cache.Clear();
            Exceptions.Clear();
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>Runs frames until cond holds (checked before each frame); false if maxFrames went by first.</summary>
        public static bool RunUntil(Func<bool> cond, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (cond()) return true;
                Frame();
            }
            return cond();
        }

        static void Frame()
        {
            while (_pendingScenes.Count > 0)
            {
                var (name, mode) = _pendingScenes[0];
                _pendingScenes.RemoveAt(0);
                if (mode == LoadSceneMode.Single)
                    foreach (GameObject go in LiveObjects())
                        if (go.transform._parent == null && !go._keep) DestroyNow(go);
                SceneBuilder?.Invoke(name);
            }
            Input.BeginFrame();
            foreach (Behaviour b in _behaviours.ToArray())
                if (b._on && !b._started && !b._destroyed)
                {
                    b._started = true;
                    if (Send(b, "Start") is System.Collections.IEnumerator routine && b is MonoBehaviour mb) mb.StartCoroutine(routine);
                }
            Call("Update");
            foreach (Invocation inv in _invokes.ToArray())
                if (inv.due <= Time.time && _invokes.Remove(inv) && !inv.owner._destroyed) Send(inv.owner, inv.method);
            RunCoroutines();
            Call("LateUpdate");
            _atEndOfFrame = true;
            RunCoroutines();
            _atEndOfFrame = false;
            for (int i = _destroyQueue.FindIndex(d => d.at <= Time.time); i >= 0; i = _destroyQueue.FindIndex(d => d.at <= Time.time))
            {
                Object obj = _destroyQueue[i].obj;
                _destroyQueue.RemoveAt(i);
                DestroyNow(obj);
            }
            _objects.RemoveAll(go => go._destroyed);
            _behaviours.RemoveAll(b => b._destroyed);
            Time._time += Time.deltaTime;
            Time._unscaledTime += FrameTime;
            Time.frameCount++;
        }

        static void Call(string message)
        {
            foreach (Behaviour b in _behaviours.ToArray())
                if (b._on && b._started && !b._destroyed) Send(b, message);
        }

        static void RunCoroutines()
        {
            foreach (Coroutine c in _coroutines.ToArray())
                if (c.Ready(_atEndOfFrame)) c.Step();
            _coroutines.RemoveAll(c => c._done);
        }

        /// <summary>Sends OnApplicationPause(paused) to every active script, as the engine does when the app goes to the background and back.</summary>
        public static void Pause(bool paused)
        {
            foreach (Behaviour b in _behaviours.ToArray())
                if (b._on) Send(b, "OnApplicationPause", paused);
        }

        /// <summary>Sends OnApplicationQuit to every active script.</summary>
        public static void Quit()
        {
            foreach (Behaviour b in _behaviours.ToArray())
                if (b._on) Send(b, "OnApplicationQuit");
        }

        /// <summary>Clicks the UnityEngine.UI.Button on the active object of that name or path: runs its onClick. False when there is none, or it is not interactable.</summary>
        public static bool Tap(string objectName)
        {
            var button = GameObject.Find(objectName)?.GetComponent<UnityEngine.UI.Button>();
            if (button == null || !button.enabled || !button.interactable) return false;
            button.onClick.Invoke();
            return true;
        }

        /// <summary>Queues a touch for the next frame (one event per finger a frame); finger 0 also drives the mouse. A touch not ended stays down (Stationary).</summary>
        public static void Touch(TouchPhase phase, Vector2 position, int fingerId = 0)
        {
            Input._queued.RemoveAll(t => t.fingerId == fingerId);
            Input._queued.Add(new Touch { fingerId = fingerId, position = position, phase = phase });
        }

        internal static List<GameObject> LiveObjects() => _objects.FindAll(go => !go._destroyed);

        // Runs Awake/OnEnable/OnDisable as needed over an object and its children after its activity changed.
        internal static void Refresh(GameObject go)
        {
            if (go._isAsset) return;
            foreach (Component c in go._components.ToArray())
                if (c is Behaviour b) b.Refresh();
            foreach (Transform t in go.transform._children.ToArray()) Refresh(t.gameObject);
        }

        // Destroys at once: OnDisable, then OnDestroy for scripts that were awake, for the object and all its children.
        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj) || obj is Transform) return;
            var all = obj is GameObject go ? go.GetComponentsInChildren<Component>(true) : obj is Component one ? new[] { one } : new Component[0];
            foreach (Component c in all)
                if (c is Behaviour b && b._on) { b._on = false; Send(b, "OnDisable"); }
            foreach (Component c in all)
                if (c is Behaviour b && b._awoken) Send(b, "OnDestroy");
            foreach (Component c in all)
            {
                c._destroyed = true;
                if (obj is GameObject) c.gameObject._destroyed = true;
                else c.gameObject._components.Remove(c);
            }
            if (obj is GameObject g) g.transform._parent?._children.Remove(g.transform);
            obj._destroyed = true;
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

        // Calls a message method (any visibility, found on the type or a base) by name, as the engine does; null when there is none.
        internal static object Send(Object target, string name, object arg = null)
        {
            MethodInfo m = FindMethod(target.GetType(), name, arg == null ? 0 : 1);
            return m == null ? null : Call(target, m, arg == null ? null : new[] { arg });
        }

        // The instance method of that name and number of parameters, of any visibility, on the type or a base; null when there is none.
        internal static MethodInfo FindMethod(Type type, string name, int count)
        {
            if (!_methods.TryGetValue((type, name, count), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null; t = t.BaseType)
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && mi.GetParameters().Length == count && !mi.IsGenericMethodDefinition) { m = mi; break; }
                _methods[(type, name, count)] = m;
            }
            return m;
        }

        // Runs a method the game set up to be called; what it throws is reported and the frame goes on.
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); return null; }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }
    }
}
