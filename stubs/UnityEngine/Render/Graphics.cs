// Stand-in for the Unity engine (UnityEngine.Graphics, GL): draw calls that draw nothing.
namespace UnityEngine
{
    public static class Graphics
    {
        /// <summary>
        /// Unity copies source into dest here; in this stub dest is left unchanged.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }

        public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets) { }
    }

    public static class GL
    {
        public const int QUADS = 7;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex3(float x, float y, float z) { }
    }
}
