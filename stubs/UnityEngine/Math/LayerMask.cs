// Stand-in for the Unity engine (UnityEngine.LayerMask): not the engine, only what the game's scripts call.
using System;

namespace UnityEngine
{
    // Layer names by number: the engine's built-in layers, then the game's own from 8.
    public struct LayerMask
    {
        private static readonly string[] _names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "World", "Board", "BoardBackground", "DialogScene", "AnimalUI", "AnimalUnlock", "CardChest", "FTUEWorld",
            "Gate", "Gate2", "SafariPark", "UIRenderToTexture",
        };

        // -1 for a name that is no layer.
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(_names, layerName);
    }
}
