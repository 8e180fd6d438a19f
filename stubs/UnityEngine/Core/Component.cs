// Stand-in for the Unity engine (UnityEngine.Component, Behaviour): a part of a GameObject; a Behaviour can be enabled and gets Awake/OnEnable/Start/OnDisable/OnDestroy.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        internal override string GetName() => gameObject.name;
        internal override void SetName(string value) => gameObject.name = value;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public Component GetComponentInParent(Type type) => gameObject.GetComponentInParent(type);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool _awoken, _on, _started;

        public bool enabled
        {
            get => _enabled;
            set { _enabled = value; Refresh(); }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;

        // Brings the callbacks up to date with the object's state: Awake once when first active, then OnEnable/OnDisable on change.
        internal void Refresh()
        {
            if (_destroyed) return;
            bool active = gameObject.activeInHierarchy;
            if (active && !_awoken)
            {
                _awoken = true;
                EngineHost.Send(this, "Awake");
            }
            if (!active && this is MonoBehaviour mb) mb.StopAllCoroutines();
            bool on = active && _enabled;
            if (on == _on) return;
            _on = on;
            EngineHost.Send(this, on ? "OnEnable" : "OnDisable");
        }
    }
}
