/*
 * Top-panel life item: Init moves it to the given x, labels it with one life using the localized
 * key, and pops it from zero scale to full size with a delayed ease-out-back tween that OnDestroy
 * cancels.
 */
using UnityEngine;
using UnityEngine.UI;

public class OOMLifeItem : MonoBehaviour
{
    public RectTransform ThisRect;
    public Text LifeLabel;

    public Animator Crossmark;

    public void Init(float xPos, float animDelay)
    {
        transform.localScale = Vector3.zero;

        if (ThisRect != null)
        {
            ThisRect.anchoredPosition = new Vector2(xPos, ThisRect.anchoredPosition.y);
        }
        if (LifeLabel != null)
        {
            LifeLabel.text = "1 " + Localizer.Key("inbox_life").ToLower();
        }

        LeanTween.scale(gameObject, Vector3.one, .5f).setEase(LeanTweenType.easeOutBack).setDelay(animDelay);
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
