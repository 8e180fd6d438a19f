// Stand-in for the Unity engine (UnityEngine.UI: Graphic, MaskableGraphic, Text, Image, RawImage): plain holders of the values set on them, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material _defaultMaterial;
        private Material _material;

        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        // Unset, it answers the shared default UI material, as the engine does.
        public virtual Material material
        {
            get { return _material ?? (_defaultMaterial ??= new Material((Shader)null) { name = "Default UI Material" }); }
            set { _material = value; }
        }

        // No mesh is built, so there is nothing to rebuild.
        public virtual void SetVerticesDirty() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        private string _text = "";

        public string text { get { return _text; } set { _text = value ?? ""; } }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; } = true;
        public TextGenerator cachedTextGenerator { get { return new TextGenerator(_text.Split('\n').Length); } }

        // A plain estimate: one line per '\n', each 1.2 font sizes high.
        public float preferredHeight { get { return cachedTextGenerator.lineCount * fontSize * 1.2f; } }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        private float _fillAmount = 1f;

        public float fillAmount { get { return _fillAmount; } set { _fillAmount = System.Math.Clamp(value, 0f, 1f); } }
        public bool fillCenter { get; set; } = true;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}

namespace UnityEngine
{
    public class TextGenerator
    {
        public TextGenerator(int lineCount) { this.lineCount = lineCount; }

        public int lineCount { get; }
    }
}
