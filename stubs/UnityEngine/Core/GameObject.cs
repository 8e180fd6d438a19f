// Stand-in for the Unity engine (UnityEngine.GameObject, SendMessageOptions): an object in the scene with its components and its place in the tree.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _isAsset;   // a prefab template or a copy being built: not in the scene, never active
        internal bool _keep;      // DontDestroyOnLoad

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            _isAsset = asset;
            _transform = new Transform();
            _transform.gameObject = this;
            _components.Add(_transform);
            if (!asset) EngineHost._objects.Add(this);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored as the layer here; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here; Unity reports an error for a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !_isAsset && ActiveInTree;
        internal bool ActiveInTree => _activeSelf && (_transform._parent == null || _transform._parent.gameObject.ActiveInTree);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            EngineHost.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (!(_transform is RectTransform)) _transform.ReplaceWith(new RectTransform());
                return _transform;
            }
            // What the component requires comes first, as the engine adds it.
            foreach (RequireComponentAttribute r in type.GetCustomAttributes(typeof(RequireComponentAttribute), true))
                if (!r.requiredComponent.IsAbstract && GetComponent(r.requiredComponent) == null) AddComponent(r.requiredComponent);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            _components.Add(c);
            if (c is Behaviour b && !_isAsset)
            {
                EngineHost._behaviours.Add(b);
                b.Refresh();
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => First(Collect<T>(includeInactive, true));
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Collect<T>(includeInactive, false).ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t._parent)
                if (t.gameObject.ActiveInTree && t.gameObject.GetComponent<T>() is T found) return found;
            return default;
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = _transform; t != null; t = t._parent)
                if (t.gameObject.ActiveInTree && t.gameObject.GetComponent(type) is Component found) return found;
            return null;
        }

        static T First<T>(List<T> list) => list.Count > 0 ? list[0] : default;

        // This object's components, then its subtree's depth first; inactive objects only when asked.
        List<T> Collect<T>(bool includeInactive, bool firstOnly)
        {
            var result = new List<T>();
            var stack = new Stack<GameObject>();
            stack.Push(this);
            while (stack.Count > 0 && !(firstOnly && result.Count > 0))
            {
                GameObject go = stack.Pop();
                if (!includeInactive && !go.ActiveInTree) continue;
                foreach (Component c in go._components)
                    if (c is T t) result.Add(t);
                for (int i = go._transform._children.Count - 1; i >= 0; i--) stack.Push(go._transform._children[i].gameObject);
            }
            return result;
        }

        /// <summary>The active object of that name, or at that path ("a/b", "/root/child").</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split('/', 2);
                foreach (GameObject root in EngineHost.LiveObjects())
                    if (root._transform._parent == null && root.name == parts[0] && root.activeInHierarchy)
                    {
                        Transform t = root._transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            foreach (GameObject go in EngineHost.LiveObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>Calls the method of that name on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, SendMessageOptions options)
        {
            // The options argument is ignored here. With RequireReceiver, Unity reports an error
            // when no component has the method, and this stub does not check for that.
            foreach (Component c in _components.ToArray())
                if (c is MonoBehaviour mb) EngineHost.Send(mb, methodName);
        }

        /// <summary>Calls the method of that name on every active MonoBehaviour of this object and its active children.</summary>
        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            // The options are ignored here too, so no error follows when nothing receives the
            // call.
            foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>())
                EngineHost.Send(mb, methodName);
        }
    }
}
