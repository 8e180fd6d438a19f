// Stand-in for the Unity engine (UnityEngine.Material, Shader): they hold the values set on them; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        // The properties set, as (name, value) pairs: a list, so that a copied material gets its own.
        private List<(string name, object value)> _values = new List<(string name, object value)>();

        private Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
            _values = new List<(string name, object value)>(source._values);
        }

        public Shader shader { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        // The stand-in shader has every property the game asks for.
        public bool HasProperty(string name) => true;

        public void SetFloat(string name, float value) => Set(name, value);
        public float GetFloat(string name) => Get<float>(name);
        public void SetColor(string name, Color value) => Set(name, value);
        public Color GetColor(string name) => Get<Color>(name);
        public void SetVector(string name, Vector4 value) => Set(name, value);
        public void SetTexture(string name, Texture value) => Set(name, value);
        public Texture GetTexture(string name) => Get<Texture>(name);

        /// <summary>
        /// Unity activates the pass for GL drawing and can return false; here it always succeeds.
        /// </summary>
        public bool SetPass(int pass) => true;

        private void Set(string name, object value)
        {
            _values.RemoveAll(p => p.name == name);
            _values.Add((name, value));
        }

        private T Get<T>(string name) => _values.Find(p => p.name == name).value is T t ? t : default(T);
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, object> _globals = new Dictionary<string, object>();

        /// <summary>
        /// Unity returns null for a shader it cannot find; here any name gives a new shader.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static void SetGlobalFloat(string name, float value) => _globals[name] = value;
        public static void SetGlobalColor(string name, Color value) => _globals[name] = value;
        public static void SetGlobalVector(string name, Vector4 value) => _globals[name] = value;
    }
}
