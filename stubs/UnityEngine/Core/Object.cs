// Stand-in for the Unity engine (UnityEngine.Object): not the engine, only what the game's scripts call.
namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }
}
