// Stand-in for the Unity engine (UnityEngine.Mathf): not the engine, only what the game's scripts call.
namespace UnityEngine
{
    public static class Mathf
    {
    }
}
