// Stand-in for the Unity engine (UnityEngine: Screen, SystemInfo, TouchScreenKeyboard and their enums): a 1080x1920 portrait phone with no keyboard shown.
using System;
using System.IO;

namespace UnityEngine
{
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        private static ScreenOrientation _orientation = ScreenOrientation.Portrait;

        // Set to AutoRotation, the screen follows the phone, which is held upright: it reads Portrait.
        public static ScreenOrientation orientation
        {
            get { return _orientation == ScreenOrientation.AutoRotation ? ScreenOrientation.Portrait : _orientation; }
            set { _orientation = value; }
        }
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static float dpi { get { return 420f; } }

        // Turned to landscape, width and height swap.
        private static bool landscape { get { return orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight; } }
        public static int width { get { return landscape ? 1920 : 1080; } }
        public static int height { get { return landscape ? 1080 : 1920; } }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Console Host"; } }

        // Made once and kept in the data folder, so it stays the same between runs.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "DeviceId");
                if (!File.Exists(path))
                    File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(path).Trim();
            }
        }
    }

    public static class TouchScreenKeyboard
    {
        public static bool visible { get { return false; } }
        public static Rect area { get { return new Rect(0f, 0f, 0f, 0f); } }
    }
}
