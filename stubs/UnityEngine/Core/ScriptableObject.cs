// Stand-in for the Unity engine (UnityEngine.ScriptableObject): a data object outside the scene; assets of it load from .asset files (see PrefabLoader).
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
