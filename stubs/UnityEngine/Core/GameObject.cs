// Stand-in for the Unity engine (UnityEngine.GameObject): not the engine, only what the game's scripts call.
namespace UnityEngine
{
    public sealed class GameObject : Object
    {
    }
}
