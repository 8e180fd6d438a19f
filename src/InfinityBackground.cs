/*
 * Scrolls two background images leftward as one endless strip and fades the whole thing in when it
 * starts. Start lays the two images side by side, one image width apart. Each Shift call tweens
 * both images left by ShiftAmount, then a delayed loop moves any image that has scrolled fully off
 * the left edge to sit just right of the other. Tweens are tied to this object and both images, so
 * OnDestroy cancels all of them.
 */
using UnityEngine;
using UnityEngine.UI;
public class InfinityBackground : MonoBehaviour
{
    private CanvasGroup cGroup;
    private Canvas canvas;
    public RawImage BG1;
    public RawImage BG2;
    private RectTransform rt1;
    private RectTransform rt2;
    public float ShiftAmount;
    private float width;
    private void Start()
    {
        cGroup = GetComponent<CanvasGroup>();
        if (cGroup != null)
        {
            cGroup.alpha = 0;
            LeanTween.value(gameObject,0, 1, 1).setOnUpdate((float value) => {
                cGroup.alpha = value;
            });
        }
        SetCamera();
        rt1 = BG1.GetComponent<RectTransform>();
        rt2 = BG2.GetComponent<RectTransform>();
        if (rt1 != null && rt2 != null)
        {
            // The width is read before the offsets change, so it is the image's original size.
            width = rt1.rect.width;
            // Keeps each image's size but moves its left edge to the anchor origin, with BG2 one
            // width further right; with width 800, BG1 spans 0–800 and BG2 spans 800–1600.
            rt1.offsetMax = rt1.offsetMax - rt1.offsetMin;
            rt1.offsetMin = new Vector2(0f, 0f);
            rt2.offsetMax = rt2.offsetMax - rt2.offsetMin + new Vector2(width, 0f);
            rt2.offsetMin = new Vector2(width, 0f);
        }
    }
    public void SetCamera()
    {
        canvas = GetComponentInChildren<Canvas>();
        if (canvas != null)
        {
            canvas.worldCamera = BoardUtil.BoardCamera;
            canvas.planeDistance = 200;
            canvas.sortingOrder = 1;
        }
    }
    public void Shift()
    {
        if (BG1 != null && BG2 != null)
        {
            shift(BG1.gameObject, rt1);
            shift(BG2.gameObject, rt2);
            // Two seconds outlasts the 0.5 s delay plus the 1 s tween, so loop reads final
            // positions.
            LeanTween.delayedCall(gameObject, 2, loop);
        }
    }
    private void shift(GameObject bg, RectTransform rt)
    {
        if (bg != null && rt != null)
        {
            Vector2 currentAnchor = rt.anchoredPosition;
            Vector2 nextAnchor = new Vector2(currentAnchor.x - ShiftAmount, currentAnchor.y);
            LeanTween.value(bg, currentAnchor, nextAnchor, 1)
                .setDelay(0.5f)
                .setEase(LeanTweenType.easeInOutSine)
                .setOnUpdate((Vector2 value) =>
                {
                    rt.anchoredPosition = value;
                });
        }
    }
    private void loop()
    {
        // An image counts as fully off-screen once its left offset reaches minus its width, for
        // example -800 when the width is 800.
        if (rt1 != null && rt1.offsetMin.x <= -width)
        {
            rt1.anchoredPosition = new Vector2(rt2.anchoredPosition.x + width, 0);
        }
        if (rt2 != null && rt2.offsetMin.x <= -width)
        {
            rt2.anchoredPosition = new Vector2(rt1.anchoredPosition.x + width, 0);
        }
    }
    public void Remove()
    {
        cGroup = GetComponent<CanvasGroup>();
        if (cGroup != null)
        {
            cGroup.alpha = 0;
        }
        Destroy(gameObject);
    }
    private void OnDestroy()
    {
        // Cancels the pending loop call and any fade still running on this object.
        LeanTween.cancel(gameObject);
        if (BG1 != null)
        {
            LeanTween.cancel(BG1.gameObject);
        }
        if (BG2 != null)
        {
            LeanTween.cancel(BG2.gameObject);
        }
    }
}
