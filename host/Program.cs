// The start: does the engine's part for scene "GameMain" (builds what the scene holds, runs frames, passes typed
// input on) and no more. All that happens is the game's own code.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var session = new Session(Console.Out);
            session.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!session.Execute(line)) break;
            }
            return 0;
        }
    }
}
