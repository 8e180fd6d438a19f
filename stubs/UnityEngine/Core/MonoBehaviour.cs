// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): not the engine, only what the game's scripts call.
namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
    }
}
