// One run of the game in the engine stand-in: scene "GameMain" built as the engine would, then commands, one a line.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public class Session
    {
        public const string Help = "commands: tap NAME | frames N | show | quit";

        /// <summary>Frames run after the start, enough for the splash to hand over to the game.</summary>
        public int StartFrames = 300;

        private readonly TextWriter _out;

        public Session(TextWriter output)
        {
            _out = output;
        }

        public void Start()
        {
            EngineHost.SceneBuilder = BuildScene;
            SceneManager.LoadScene("GameMain");
            EngineHost.RunFrames(StartFrames);
        }

        /// <summary>Runs one command; false when the session ends.</summary>
        public bool Execute(string line)
        {
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            switch (words[0])
            {
                case "quit":
                    EngineHost.Quit();
                    return false;
                case "frames":
                    EngineHost.RunFrames(words.Length > 1 ? int.Parse(words[1]) : 1);
                    break;
                case "tap":
                    string name = line.Trim().Substring(4).Trim();
                    if (!EngineHost.Tap(name)) _out.WriteLine("no button to tap: " + name);
                    EngineHost.RunFrames(30);
                    break;
                case "show":
                    _out.Write(EngineHost.DescribeScene());
                    break;
                default:
                    _out.WriteLine(Help);
                    break;
            }
            return true;
        }

        // What scene "GameMain" holds: the splash (SplashController) with the startup objects and the launch object (CommonStartup).
        private static void BuildScene(string scene)
        {
            if (scene != "GameMain") return;
            var splash = new GameObject("Splash");
            splash.SetActive(false);
            SplashController controller = splash.AddComponent<SplashController>();
            controller._startupPrefabs = new[] { Resources.Load<GameObject>("Startup") };
            controller._gameLaunchPrefab = Resources.Load<GameObject>("GameLaunch");
            splash.SetActive(true);
        }
    }
}
