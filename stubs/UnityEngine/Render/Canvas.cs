// Stand-in for the Unity engine (UnityEngine.Canvas, CanvasGroup, CanvasRenderer, RenderMode, UIVertex, TextAnchor):
// they hold the values set on them; nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool overrideSorting { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }

    public class CanvasRenderer : Component
    {
        private Color _color = Color.white;

        public Color GetColor() => _color;
        public void SetColor(Color color) => _color = color;
    }

    /// <summary>
    /// Unity's UIVertex also carries colour, normal, tangent and UV fields; this one holds only a
    /// position.
    /// </summary>
    public struct UIVertex
    {
        public Vector3 position;
    }
}
