using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One reward of a park chest or a park's task: flies out of the chest to its spot and is dismissed
/// when collected.
/// </summary>
public class SafariParkRewardController : MonoBehaviour
{
    public Image RewardImage;
    public Text RewardLabel;
    public float FlyTime = 0.5f;

    public void AnimateReward(Sprite sprite, string amount, Vector3 startPosition, Vector3 endPosition, float delay)
    {
        AnimateReward(sprite, amount, startPosition, endPosition, transform.localScale, delay);
    }

    public void AnimateReward(Sprite sprite, string amount, Vector3 startPosition, Vector3 endPosition, Vector3 endScale, float delay)
    {
        if (RewardImage != null)
        {
            RewardImage.sprite = sprite;
        }
        if (RewardLabel != null)
        {
            RewardLabel.text = amount;
        }

        transform.position = startPosition;
        LeanTween.move(gameObject, endPosition, FlyTime).setEase(LeanTweenType.easeOutQuad).setDelay(delay);
        LeanTween.scale(gameObject, endScale, FlyTime).setEase(LeanTweenType.easeOutBack).setDelay(delay)
            .setOnComplete(() => SoundManager.PlaySFX("prize_common"));
    }

    /// <summary>
    /// Shrinks the reward away after delay, over duration seconds; the owner destroys it.
    /// </summary>
    public void DismissReward(float delay, float duration)
    {
        LeanTween.cancel(gameObject);
        LeanTween.scale(gameObject, Vector3.zero, duration).setEase(LeanTweenType.easeInBack).setDelay(delay);
    }

    void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }
}
