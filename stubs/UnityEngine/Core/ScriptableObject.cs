// Stand-in for the Unity engine (UnityEngine.ScriptableObject): not the engine, only what the game's scripts call.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
