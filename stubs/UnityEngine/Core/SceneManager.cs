// Stand-in for the Unity engine (UnityEngine.SceneManagement.SceneManager, LoadSceneMode): loads a scene at the start of the next frame through EngineHost.SceneBuilder.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        /// <summary>At the start of the next frame: Single destroys every object not kept with DontDestroyOnLoad; then the host builds the scene.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => EngineHost._pendingScenes.Add((sceneName, mode));
    }
}
