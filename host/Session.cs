// One run of the game in the engine stand-in: scene "GameMain" built as the engine would, then commands, one a line.
using System;
using System.IO;
using System.Reflection;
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

        // What scene "GameMain" holds: the splash (SplashController) whose launch object carries CommonStartup.
        private static void BuildScene(string scene)
        {
            Type splashType = GameType("SplashController");
            if (scene != "GameMain" || splashType == null) return;
            var splash = new GameObject("Splash");
            splash.SetActive(false);
            Component controller = splash.AddComponent(splashType);
            splashType.GetField("_gameLaunchPrefab").SetValue(controller, Resources.Load<GameObject>("GameLaunch"));
            splashType.GetField("_startupPrefabs").SetValue(controller, new GameObject[0]);
            splash.SetActive(true);
        }

        private static Type GameType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name);
                if (type != null) return type;
            }
            return Assembly.Load("Game").GetType(name);
        }
    }
}
