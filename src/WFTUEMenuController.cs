using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Defines common operations and interface for working with WFTUE Menu
/// </summary>
public class WFTUEMenuController : MonoBehaviour {

    /// <summary>
    /// When you use the DrawLightboxMethod(), the default alpha use for the lightbox is set to 0.6. Use this to modify that standard
    /// </summary>
    private const float DEFAULT_LIGHTBOX_DARKNESS = 0.6f;

    /// <summary>
    /// Game Object reference for the base text object
    /// </summary>
    public GameObject Instruction;

    /// <summary>
    /// Game Object reference for the continue/button object
    /// </summary>
    public GameObject _continue;

    /// <summary>
    /// RectTransform reference for the base canvas object
    /// </summary>
    public RectTransform CanvasRect;

    /// <summary>
    /// RectTransform reference for the base menu object
    /// </summary>
    public RectTransform MenuRect;

    /// <summary>
    /// RectTransform reference for the top blocker
    /// </summary>
    public RectTransform TopBlocker;

    /// <summary>
    /// RectTransform reference for the left blocker
    /// </summary>
    public RectTransform LeftBlocker;

    /// <summary>
    /// RectTransform reference for the right blocker
    /// </summary>
    public RectTransform RightBlocker;

    /// <summary>
    /// RectTransform reference for the bottom blocker
    /// </summary>
    public RectTransform BottomBlocker;

    /// <summary>
    /// Transform reference for the arrow
    /// </summary>
    public Transform Arrow;

    /// <summary>
    /// Its tweens are cancelled before every restart and on hide, so arrow animations never stack.
    /// </summary>
    public WFTUEArrow ArrowSprite;

    // Use this for initialization
    void Awake() {
        // The continue button stays hidden until SetButtonActive(true) is called.
        if (_continue != null) {
            _continue.SetActive(false);
        }
    }

    public void SetText(string text) {
        if (Instruction != null) {
            Text iText = Instruction.GetComponent<Text>();
            if (iText != null) {
                iText.text = text;
            }
        }
    }

    public void OnTutorialAdvance() {
        if (TutorialManager.instance != null) {
            TutorialManager.instance.OnWFTUEAdvance();
        }
    }

    public void SetButtonActive(bool flag) {
        if (_continue != null) {
            _continue.SetActive(flag);
        }
    }


    public void ShowArrow(float px, float py, float rx, float ry, float rz, float rw) {
        if (Arrow != null) {
            Arrow.localPosition = new Vector3(px, py, Arrow.localPosition.z);
            // The four values go straight into the Quaternion constructor, which does not
            // normalise them, so callers must pass a unit rotation.
            Arrow.localRotation = new Quaternion(rx, ry, rz, rw);
            Arrow.gameObject.SetActive(true);
            animateArrow();
        }
    }

    public void ShowArrowWithViewport(float vx, float vy, float rx, float ry, float rz, float rw) {
        if (CanvasRect != null) {
            Vector2 cSize = CanvasRect.sizeDelta;
            // Viewport values run 0..1 and become offsets from the canvas centre. With a 1080-wide
            // canvas, vx 0.75 gives 1080 * 0.25 = 270.
            ShowArrow(cSize.x * (vx - 0.5f), cSize.y * (vy - 0.5f), rx, ry, rz, rw);
        }
    }

    public void HideArrow() {
        if (Arrow != null) {
            Arrow.gameObject.SetActive(false);
            if (ArrowSprite != null) {
                // Stops the arrow tween so it does not keep running while the arrow is hidden.
                LeanTween.cancel(ArrowSprite.gameObject);
            }
        }
    }

    private void animateArrow() {
        if (ArrowSprite != null) {
            LeanTween.cancel(ArrowSprite.gameObject);
            ArrowSprite.StartAnimate();
        }
    }

    /// <summary>
    /// Show the dialogue box used to give the user instructions
    /// </summary>
    /// <param name="left"> left distance from left edge of lightbox </param>
    /// <param name="right"> right distance from right edge of lightbox</param>
    /// <param name="top"> top distance from the top edge of lightbox</param>
    /// <param name="bottom"> bottom distance from the bottom edge of the lightbox</param>
    public void DrawDialogue(float left, float right, float top, float bottom) {

        // parameter guards
        if (MenuRect != null && (left + right + top + bottom) != 0) {
            // the yMin value is set to the bottom (and not the top) so that the increased 
            // height is a result of a higher base value (the method uses the top as it's base)
            MenuRect.offsetMin = new Vector2(left, bottom);
            // offsetMax is measured from the top-right anchor, so right and top are normally zero
            // or negative insets. A call whose four values sum to zero, such as 10, -10, 0 and 0,
            // leaves the dialogue as it was.
            MenuRect.offsetMax = new Vector2(right, top);
            MenuRect.gameObject.SetActive(true);
        }
    }

    public void DrawDialogueWithViewport(float left, float right, float top, float bottom) {
        if (MenuRect != null && CanvasRect != null) {
            Vector2 cSize = CanvasRect.sizeDelta;
            // Only top is converted from a viewport position, and it is moved a further 70 units
            // down. Height 1920 and top 0.8 give -(1920 * 0.2 + 70) = -454. Left, right and bottom
            // are only scaled by the canvas size.
            DrawDialogue(cSize.x * left, cSize.x * right, -(cSize.y * (1f - top) + 70f), cSize.y * bottom);
        }
    }

    public void HideDialogue() {
        if (MenuRect != null) {
            MenuRect.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Lighboxes consists of 4 boxed, placed around a center rectangle the user can't interact with. You input these sizes
    /// using pixel vectors and automatically the blocked areas will be calculated
    /// </summary>
    /// <param name="left">left-most pixel the user can play</param>
    /// <param name="right">right-most pixel the user can play</param>
    /// <param name="top">topmost pixel the user can play</param>
    /// <param name="bottom">bottom-most pixel the user can play</param>
    public void DrawLightbox(float left, float right, float top, float bottom) {
        Assert.That(CanvasRect != null, "WFTUE object has no canvas!");

        if (CanvasRect != null) {
            Vector2 cSize = CanvasRect.sizeDelta;
            if (TopBlocker != null) {
                // These offsets assume each blocker is anchored to stretch over the whole canvas.
                // top is a zero or negative inset from the top edge, so cSize.y - -top is cSize.y
                // + top. Height 1920 and top -400 put this blocker's lower edge at 1520.
                TopBlocker.offsetMin = new Vector2(0, cSize.y - -top);
                TopBlocker.offsetMax = Vector2.zero;
                TopBlocker.gameObject.SetActive(true);
            }
            if (LeftBlocker != null) {
                LeftBlocker.offsetMin = new Vector2(0, bottom);
                // Ends at x = left and spans from bottom up to the top inset, so the side blockers
                // fill only the band between the top and bottom blockers.
                LeftBlocker.offsetMax = new Vector2(-(cSize.x - left), top);

                LeftBlocker.gameObject.SetActive(true);
            }
            if (RightBlocker != null) {
                // right is also a negative inset. Width 1080 and right -108 start this blocker at
                // 972.
                RightBlocker.offsetMin = new Vector2(cSize.x - -right, bottom);
                RightBlocker.offsetMax = new Vector2(0f, top);
                RightBlocker.gameObject.SetActive(true);
            }
            if (BottomBlocker != null) {
                BottomBlocker.offsetMin = Vector2.zero;
                // Ends at y = bottom, measured from the canvas bottom.
                BottomBlocker.offsetMax = new Vector2(0f, -(cSize.y - bottom));
                BottomBlocker.gameObject.SetActive(true);
            }

            // Every draw resets the darkness to 0.6, so a custom alpha must be set after this
            // call.
            SetLightboxAlpha(DEFAULT_LIGHTBOX_DARKNESS);
        }
    }

    public void DrawLightboxWithViewport(float left, float right, float top, float bottom) {
        if (CanvasRect != null) {
            Vector3 cSize = CanvasRect.sizeDelta;
            // Viewport fractions become the edge offsets DrawLightbox expects. Right 0.9 on a 1080
            // width gives -(1080 - 972) = -108, and top works the same way on the height.
            DrawLightbox(cSize.x * left, -(cSize.x - cSize.x * right), -(cSize.y - cSize.y * top), cSize.y * bottom);
        }
    }

    /// <summary>
    /// Set the alpha for the the lightbox, making them darker or lighter
    /// </summary>
    /// <param name="a"> new alpha </param>
    public void SetLightboxAlpha(float a) {
        RectTransform[] arr = { TopBlocker, BottomBlocker, LeftBlocker, RightBlocker };

        for (int i = 0; i < arr.Length; i++) {
            if (arr[i] != null) {
                Image img = arr[i].GetComponent<Image>();

                if (img != null) {
                    // Only alpha changes, so each blocker keeps its own tint. Missing blockers or
                    // images are skipped.
                    img.color = new Color(img.color.r, img.color.g, img.color.b, a);
                }
            }
        }
    }

    /// <summary>
    /// Remove the lightbox - hide the previously blocked areas
    /// </summary>
    public void DisableLightbox() {
        if (TopBlocker != null) {
            TopBlocker.gameObject.SetActive(false);
        }

        if (LeftBlocker != null) {
            LeftBlocker.gameObject.SetActive(false);
        }

        if (RightBlocker != null) {
            RightBlocker.gameObject.SetActive(false);
        }

        if (BottomBlocker != null) {
            BottomBlocker.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Draw the lightbox around the continue button, darkening the area around it.
    /// </summary>
    public void HighlightContinueButton() {
        // Does nothing unless the continue button is currently shown.
        if (CanvasRect != null && _continue != null && _continue.activeSelf) {
            Vector3 screenPoint = CameraManager.GetCamera().WorldToScreenPoint(_continue.transform.position);
            RectTransform rect = _continue.GetComponent<RectTransform>();

            Vector2 cSize = CanvasRect.sizeDelta;
            if (rect != null) {
                float halfWidth = rect.sizeDelta.x / 2.0f;
                float halfHeight = rect.sizeDelta.y / 2.0f;
                float left = screenPoint.x - halfWidth;
                float right = screenPoint.x + halfWidth;
                float up = screenPoint.y + halfHeight;
                float down = screenPoint.y - halfHeight;
                DrawLightbox(left, -(cSize.x - right), -(cSize.y - up), down);
                // Overrides the 0.6 set by DrawLightbox and makes the blockers fully transparent.
                SetLightboxAlpha(0f);
            }
            Log.Debug(this, cSize.ToString());
            Log.Debug(this, screenPoint.ToString());
        }
    }

    private void OnDestroy() {
        if (Arrow != null) {
            LeanTween.cancel(Arrow.gameObject);
        }
    }
}
