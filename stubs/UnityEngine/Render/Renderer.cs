// Stand-in for the Unity engine (UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, TrailRenderer,
// ParticleSystemRenderer): they hold the values set on them; nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];
        [System.NonSerialized] private bool _ownMaterial;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        /// <summary>
        /// sortingLayerName and sortingLayerID are kept apart here; in Unity both name the same
        /// layer, so setting one changes the other.
        /// </summary>
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;

        public Material[] sharedMaterials
        {
            get => _materials;
            set { _materials = value; _ownMaterial = false; }
        }

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set => sharedMaterials = new[] { value };
        }

        // Reading material gives this renderer its own copy of the shared material, once.
        public Material material
        {
            get
            {
                if (!_ownMaterial && sharedMaterial != null)
                {
                    _materials = (Material[])_materials.Clone();
                    _materials[0] = new Material(_materials[0]);
                    _ownMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                _ownMaterial = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float widthMultiplier { get; set; } = 1f;
    }

    public class ParticleSystemRenderer : Renderer
    {
    }
}
