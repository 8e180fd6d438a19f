/*
 * Top-panel piggy item: Init moves it to the given x, pops it in from zero scale after the given
 * delay and clears its amount label; ShowCross toggles the cross animator, and OnDestroy cancels
 * the scale tween.
 */
using UnityEngine;
using UnityEngine.UI;

public class OOMPiggyItem : MonoBehaviour
{
    public RectTransform ThisRect;
    public Text AmountLabel;

    public Animator Crossmark;

    public void Init(float xPos, float animDelay)
    {
        transform.localScale = Vector3.zero;

        if (ThisRect != null)
        {
            ThisRect.anchoredPosition = new Vector2(xPos, ThisRect.anchoredPosition.y);
        }

        LeanTween.scale(gameObject, Vector3.one, .5f).setEase(LeanTweenType.easeOutBack).setDelay(animDelay);

        if (AmountLabel != null)
        {
            AmountLabel.text = string.Empty;
        }
    }

    public void ShowCross(bool show)
    {
        if (Crossmark != null)
        {
            Crossmark.SetBool("Show", show);
        }
    }

    void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }
}
