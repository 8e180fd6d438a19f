// Stand-in for the Unity engine (UnityEngine.LightmapData, LightmapSettings, RenderSettings, QualitySettings): hold the values set on them.
namespace UnityEngine
{
    public class LightmapData
    {
        public Texture2D lightmapColor { get; set; }
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
    }

    public static class RenderSettings
    {
        public static Color fogColor { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Material skybox { get; set; }
    }

    public static class QualitySettings
    {
        private static int _level = 2;

        // The game's quality levels, in order.
        public static string[] names { get; } = { "Low", "Medium", "High", "UltraHigh" };

        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => _level = index;
    }
}
