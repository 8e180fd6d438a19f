// Stand-in for the Unity engine (UnityEngine.Vector2Int): not the engine, only what the game's scripts call.
namespace UnityEngine
{
    public struct Vector2Int
    {
        public int x { get; set; }
        public int y { get; set; }

        public Vector2Int(int x, int y) { this.x = x; this.y = y; }
    }
}
