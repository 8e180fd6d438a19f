// Stand-in for the Unity engine (UnityEngine.Quaternion): not the engine, only what the game's scripts call.
namespace UnityEngine
{
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }
}
