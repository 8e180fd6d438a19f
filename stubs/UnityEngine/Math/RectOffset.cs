// Stand-in for the Unity engine (UnityEngine.RectOffset): not the engine, only what the game's scripts call.
namespace UnityEngine
{
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;
    }
}
