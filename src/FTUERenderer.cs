using UnityEngine;
using UnityEngine.UI;

public class FTUERenderer : MonoBehaviour
{
    private const int RT_WIDTH = 512;
    private const int RT_HEIGHT = 512;

    // the 3d rendering camera for the animal
    [SerializeField] private Camera _renderCamera;
    [SerializeField] private RawImage _image;

    private RenderTexture _renderTexture;
    
    private void Start()
    {
        if (_renderCamera != null && _image != null)
        {
            // The 512 by 512 texture is allocated only when both the camera and the image are set.
            _renderTexture = Util.NewRenderTexture(RT_WIDTH, RT_HEIGHT, true);
            Canvas parentCanvas = _image.GetComponentInParent<Canvas>();
            if (parentCanvas != null)
            {
                RectTransform trans = parentCanvas.GetComponent<RectTransform>();
                if (trans != null)
                {
                    _image.texture = _renderTexture;
                    _renderCamera.targetTexture = _renderTexture;
                    if (CommonStartup.instance != null)
                        _image.material = CommonStartup.instance.UI_RawImage_Mat;

                    // Calculate the orthographic size of the camera from the parents y size.
                    // The canvas size is controlled by the Canvas Scaler settings.
                    // These are sized so that 1.0 in local scale of the Canvas priduces an orthographic
                    // size of 120.
                    float scaleHeight = trans.localScale.y;
                    float multiplier = 1;
                    if (DeviceManager.IsTallScreenRatio())
                    {
                        multiplier = 0.85f;
                    }
                    // For example, a canvas scale y of 0.5 gives 0.5 * 120 * 0.85 = 51 on a tall
                    // screen and 60 on other screens.
                    _renderCamera.orthographicSize = scaleHeight * 120f * multiplier;
                }
            }
        }
    }

    private void OnDestroy()
    {
        // The camera and image are cleared after the texture is released, so neither keeps a
        // reference to it.
        Util.FreeRenderTexture(ref _renderTexture);
        if (_renderCamera != null)
        {
            _renderCamera.targetTexture = null;
        }
        if (_image != null)
        {
            _image.texture = null;
        }
    }
}
