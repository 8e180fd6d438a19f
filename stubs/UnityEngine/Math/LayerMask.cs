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

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

        // -1 for a name that is no layer.
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(_names, layerName);

        public static string LayerToName(int layer) => layer >= 0 && layer < _names.Length ? _names[layer] : "";

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                    mask |= 1 << layer;
            }
            return mask;
        }
    }
}
