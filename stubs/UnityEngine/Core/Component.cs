// Stand-in for the Unity engine (UnityEngine.Component, Behaviour): not the engine, only what the game's scripts call.
namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get; internal set; }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }
}
