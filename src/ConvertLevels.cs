/// <summary>
/// On Start, runs LevelsResourceManager's pretty-print JSON conversion once, logging a debug
/// message before it and an info message after it.
/// </summary>
public class ConvertLevels : UnityEngine.MonoBehaviour {
    public ConvertLevels() {
    }
    private void Start() {
        Log.Debug((object)this, "Level Conversion Starting...");
        LevelsResourceManager.ConvertAllToJsonPrettyPrint();
        Log.Info((object)this, "Level conversion completed!");
    }
}
