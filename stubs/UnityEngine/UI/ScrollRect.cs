// Stand-in for the Unity engine (UnityEngine.UI.ScrollRect): holds its scroll position and velocity; setting a position runs onValueChanged
// (a horizontal one also moves the content across the room it has beyond the scroll rect's own width, as the engine does).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        private float _horizontalNormalizedPosition;
        private float _verticalNormalizedPosition = 1f;

        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool inertia { get; set; } = true;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public float horizontalNormalizedPosition
        {
            get { return _horizontalNormalizedPosition; }
            set
            {
                _horizontalNormalizedPosition = value;
                if (content != null)
                {
                    RectTransform view = transform as RectTransform;
                    float room = content.rect.width - (view != null ? view.rect.width : 0f);
                    content.localPosition = new Vector3(-value * room, content.localPosition.y, content.localPosition.z);
                }
                onValueChanged.Invoke(new Vector2(_horizontalNormalizedPosition, _verticalNormalizedPosition));
            }
        }

        public float verticalNormalizedPosition
        {
            get { return _verticalNormalizedPosition; }
            set { _verticalNormalizedPosition = value; onValueChanged.Invoke(new Vector2(_horizontalNormalizedPosition, _verticalNormalizedPosition)); }
        }
    }
}
