/*
 * Sways this object along local X between minus and plus HoverDistance, with each leg taking
 * HoverDuration. The second leg calls StartAnimate again, so the loop repeats until its tweens are
 * cancelled.
 */
using UnityEngine;

public class WFTUEArrow : MonoBehaviour {
    public float HoverDistance;
    public float HoverDuration;

    public void StartAnimate() {
        LeanTween.moveLocalX(gameObject, -HoverDistance, HoverDuration).setEase(LeanTweenType.easeInOutSine).setOnComplete(
                () => {
                    LeanTween.moveLocalX(gameObject, HoverDistance, HoverDuration).setEase(LeanTweenType.easeInOutSine).setOnComplete(StartAnimate);
                }
            );
    }

    void OnDestroy() {
        LeanTween.cancel(gameObject);
    }
}
