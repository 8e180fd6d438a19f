// Stand-in for the Unity engine (UnityEngine.Material, Shader): they hold the values set on them; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
            _values = new Dictionary<string, object>(source._values);
        }

        public Shader shader { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        // The stand-in shader has every property the game asks for.
        public bool HasProperty(string name) => true;

        public void SetFloat(string name, float value) => _values[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetColor(string name, Color value) => _values[name] = value;
        public Color GetColor(string name) => Get<Color>(name);
        public void SetVector(string name, Vector4 value) => _values[name] = value;
        public void SetTexture(string name, Texture value) => _values[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name);

        public bool SetPass(int pass) => true;

        private T Get<T>(string name) => _values.TryGetValue(name, out object v) && v is T t ? t : default(T);
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, object> _globals = new Dictionary<string, object>();

        public static Shader Find(string name) => new Shader { name = name };

        public static void SetGlobalFloat(string name, float value) => _globals[name] = value;
        public static void SetGlobalColor(string name, Color value) => _globals[name] = value;
        public static void SetGlobalVector(string name, Vector4 value) => _globals[name] = value;
    }
}
