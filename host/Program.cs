// The start: does the engine's part for scene "GameMain" and runs frames. All that happens is the game's own code.
namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
