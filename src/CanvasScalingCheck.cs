using UnityEngine;
using UnityEngine.UI;

public class CanvasScalingCheck : MonoBehaviour {

    public RectTransform PanelScaler; // for changing the height of a particular panel
    public float TopOffsetValue; // set the anchor/offset max to this value
    public bool UseAnchoredPosition; // instead of using offsetmax, want to move the absolute position

    private const float _scaleMult = 1.17f;

    private void Start() {
        if (DeviceManager.IsTallScreenRatio()) {
            CanvasScaler scaler = transform.GetComponent<CanvasScaler>();
            if (scaler != null) {
                // The width is kept and the reference height is raised by 17%, for example 1920 to
                // 2246.4.
                scaler.referenceResolution = new Vector2(scaler.referenceResolution.x, scaler.referenceResolution.y * _scaleMult);
            }
            // The panel is moved only on tall screens that also report a top bar.
            if (PanelScaler != null && DeviceManager.HasTopScreenBar()) {
                if (!UseAnchoredPosition) {
                    // offsetMax sets only the top edge. The anchored position moves the whole
                    // panel instead.
                    PanelScaler.offsetMax = new Vector2(PanelScaler.offsetMax.x, TopOffsetValue);
                } else {
                    PanelScaler.anchoredPosition = new Vector2(PanelScaler.anchoredPosition.x, TopOffsetValue);
                }

            }
        }
    }

}
