/*
 * Captures one camera frame on request into a reduced MainTexture and a blurred BlurTexture.
 * Refresh arms the capture. OnPreRender then redirects the camera into a temporary buffer at 75%
 * of screen size. OnPostRender copies that buffer into both textures, blurs BlurTexture by
 * bouncing it through a temporary texture, draws the frame back to the screen, then calls the
 * callback once and disarms. The textures and blur material exist only if BlurMaterialRef was set
 * at Awake; without them an armed capture is dropped and the callback is not called.
 */
using UnityEngine;

public class CameraPostCapture : MonoBehaviour
{
    private const int DOWN_SAMPLE = 4;
    private const int BLUR_ITERATIONS = 4;

    [System.NonSerialized]
    public RenderTexture MainTexture;
    [System.NonSerialized]
    public RenderTexture BlurTexture;

    private RenderTexture _frameBuffer;
    private System.Action _refreshCallback;
    protected Camera _camera;
    private float _blurSpread;
    private int _blurIterations;
    private bool _captureActive;

    public Material BlurMaterialRef;
    private Material _blurMaterial;

    protected virtual void Awake()
    {
        if (BlurMaterialRef != null)
        {
            if (Application.isMobilePlatform)
            {
                _blurSpread = 0.5f;
            }
            else
            {
                _blurSpread = 0.0f;
            }
            // The loop in OnPostRender runs half this many passes of two blurs each, so that is 2
            // passes normally and 4 in the editor.
            _blurIterations = 4;
            if (Application.isEditor)
            {
                _blurIterations *= 2;
            }

            // Both branches give 2, so at 1920x1080 MainTexture is 960x540, while BlurTexture uses
            // DOWN_SAMPLE and is 480x270.
            int downSample = QualityConfig.Current.UseLowParticles ? 2 : 2;         // Screen.width / 2 is the current default quality

            MainTexture = Util.NewRenderTexture(Screen.width / downSample, Screen.height / downSample, false);
            BlurTexture = Util.NewRenderTexture(Screen.width / DOWN_SAMPLE, Screen.height / DOWN_SAMPLE, false);
            MainTexture.Create();
            BlurTexture.Create();
            _blurMaterial = new Material(BlurMaterialRef);
        }
        
        _camera = this.GetComponent<Camera>();
        _captureActive = false;
    }

    public void Refresh(System.Action callback)
    {
        // A later Refresh before the capture happens replaces the pending callback, so only the
        // last one is called.
        _refreshCallback = callback;
        _captureActive = true;
    }

    protected virtual void OnPreRender()
    {
        if (_captureActive)
        {
            if (_camera != null)
            {
                // Render at a reduced resolution to save resources
                _frameBuffer = RenderTexture.GetTemporary(Screen.width * 75 / 100, Screen.height * 75 / 100, 16);

                // The camera renders into the buffer instead of the screen for this frame, so
                // OnPostRender must set targetTexture back to null. At 1920x1080 the buffer is
                // 1440x810 with a 16-bit depth buffer.
                _camera.targetTexture = _frameBuffer;
            }
        }
    }

    protected virtual void OnPostRender()
    {
        if (_captureActive)
        {
            if (MainTexture != null && BlurTexture != null &&
                _blurMaterial != null)
            {
                int renderWidth = BlurTexture.width;
                int renderHeight = BlurTexture.height;

                MainTexture.DiscardContents();
                BlurTexture.DiscardContents();

                // Both copies come from the same captured frame, and Blit rescales it to each
                // destination's size.
                Graphics.Blit(_frameBuffer, MainTexture);

                Graphics.Blit(_frameBuffer, BlurTexture);

                RenderTexture downSampled = RenderTexture.GetTemporary(renderWidth, renderHeight, 0, RenderTextureFormat.ARGB32);

                // Each pass blurs BlurTexture into downSampled and back, so the result ends in
                // BlurTexture. With a spread of 0.5 the offsets are 0.5 and 1.0 in the first pass
                // and 1.0 and 1.5 in the second. With a spread of 0 every tap stays at 0.5.
                for (int i = 0; i < _blurIterations / 2; i++)
                {
                    downSampled.DiscardContents();

                    Blur(BlurTexture, downSampled, i);

                    BlurTexture.DiscardContents();

                    Blur(downSampled, BlurTexture, i + 1);
                }

                RenderTexture.ReleaseTemporary(downSampled);

                if (_camera != null)
                {
                    // Rendering goes back to the screen, and the captured frame is copied to it so
                    // this frame is still displayed.
                    _camera.targetTexture = null;
                    Graphics.Blit(_frameBuffer, null);
                }

                _captureActive = false;

                if (_refreshCallback != null)
                {
                    _refreshCallback();
                    // The callback runs only after both textures are filled, and it is cleared so
                    // that it fires once per Refresh.
                    _refreshCallback = null;
                }
            }
            else
            {
                if (_camera != null)
                {
                    _camera.targetTexture = null;
                }
                _captureActive = false;
            }
        }
		
		// Ensure that we always release the rendering area for the next pass
        if (_frameBuffer != null)
        {
            RenderTexture.ReleaseTemporary(_frameBuffer);
            _frameBuffer = null;
        }
    }

    public void Blur(RenderTexture source, RenderTexture dest, int iteration)
    {
        // The offset grows with the iteration index, so later passes sample farther out, along the
        // four diagonals.
        float off = 0.5f + iteration * _blurSpread;

        // downsample
        Graphics.BlitMultiTap(source, dest, _blurMaterial,
                              new Vector2(-off, -off),
                              new Vector2(-off, off),
                              new Vector2(off, off),
                              new Vector2(off, -off)
                              );
    }

    protected virtual void OnDestroy()
    {
        // Only the two persistent textures are freed here; the temporary textures are released
        // inside OnPostRender.
        Util.FreeRenderTexture(ref MainTexture);
        Util.FreeRenderTexture(ref BlurTexture);
    }
}
