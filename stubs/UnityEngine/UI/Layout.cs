// Stand-in for the Unity engine (UnityEngine.UI: LayoutElement, GridLayoutGroup, CanvasScaler, GraphicRaycaster, Mask): plain holders of the values set on them, no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public float minHeight { get; set; } = -1f;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }

    public class Mask : UIBehaviour
    {
    }
}
