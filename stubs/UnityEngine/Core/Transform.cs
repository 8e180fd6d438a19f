// Stand-in for the Unity engine (UnityEngine.Transform, RectTransform): not the engine, only what the game's scripts call.
namespace UnityEngine
{
    public class Transform : Component
    {
    }

    public class RectTransform : Transform
    {
    }
}
