/*
 * Drives one chest reward item. Init fills its label and sprite and stores its index,
 * AnimateReward later shows it and flies it along an arc into place, where it bobs idly,
 * ClaimReward shrinks it away with collection effects, and DismissReward removes it after an
 * index-based stagger. All motion runs as LeanTween tweens on this game object, so each later
 * phase cancels the tweens of the one before, and OnDestroy cancels them and destroys the claim
 * effect this object made.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ChestRewardController : MonoBehaviour {
    public Text RewardLabel;
    public Image RewardImage;
    [SerializeField]
    public EffectController IdleEffect;

    private EffectController _claimedEffect;

    /// <summary>
    /// Set in Init and used only to stagger DismissReward.
    /// </summary>
    int _rewardIndex;

    public void Init(RedeemableItem reward, int index)
    {
        _rewardIndex = index;
        // Either display element may be unassigned; each is filled only when present.
        if (RewardLabel != null)
        {
            RewardLabel.text = reward.Amount.ToString();
        }
        if (RewardImage != null)
        {
            RewardImage.sprite = reward.GetRewardSprite();
        }
    }

    public void AnimateReward(Vector3 startPosition, Vector3 endPosition, Vector3 endScale, float delay)
    {
        // The delay is bound to this game object, so a LeanTween.cancel on it also drops a reveal
        // that has not started yet.
        LeanTween.delayedCall(this.gameObject, delay, () =>
        {
            this.gameObject.SetActive(true);
            MoveReward(startPosition, endPosition, endScale);
            SoundManager.PlaySFX("prize_legendary_stg");
        });
    }

    private void MoveReward(Vector3 startPosition, Vector3 endPosition, Vector3 endScale)
    {
        float duration = 0.25f;
        LeanTween.scale(this.gameObject, endScale, duration);
        LeanTween.value(this.gameObject, 0, 1, duration)
            .setOnUpdate((float value) =>
            {
                Vector3 pos = Vector3.Lerp(startPosition, endPosition, value);
                // Adds a sine arch to the straight lerp: zero at both ends and 0.5 units up at
                // value 0.5, so the reward hops into place instead of sliding.
                pos.y += Mathf.Sin(value * Mathf.PI) * 0.5f;
                this.transform.position = pos;
            })
            .setEase(LeanTweenType.easeInSine)
            .setOnComplete(() => {

                // The scale tween to endScale runs for the same 0.25 seconds, so this reads the
                // landing scale that the squash returns to.
                Vector3 origScale = this.transform.localScale;
                
                LeanTween.scale(this.gameObject, new Vector3(origScale.x * 1.1f, origScale.y * 0.95f, 1), 0.1f)
                    .setOnComplete(() => {

                        LeanTween.scale(this.gameObject, origScale, 0.05f)
                            .setEase(LeanTweenType.easeOutElastic);
                    });

                // Bobs 3 units up and back with no end until a later cancel stops it.
                LeanTween.moveLocalY(this.gameObject, this.transform.localPosition.y + 3, 2f)
                    .setEase(LeanTweenType.easeInOutQuad)
                    .setLoopPingPong()
                    .setRepeat(-1);

                if(IdleEffect != null)
                {
                    IdleEffect.PlayEffect();
                }

            });
    }

    public void ClaimReward(float delay = 0)
    {
        LeanTween.delayedCall(this.gameObject, delay, () =>
        {
            float waitDelay = 0.25f;
            float duration = 1f;

            // Stops the endless idle bob, or a reveal still waiting, before the claim motion
            // begins.
            LeanTween.cancel(this.gameObject);

            Vector3 origScale = this.gameObject.transform.localScale;

            // The effect is created at the origin, then moved to this reward's position and
            // rotation at unit scale.
            _claimedEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.StarChestRewardCollectionEffect, new Vector3());
            if (_claimedEffect != null)
            {
                _claimedEffect.transform.position = transform.position;
                _claimedEffect.transform.rotation = transform.rotation;
                _claimedEffect.transform.localScale = Vector3.one;
                _claimedEffect.PlayEffect();
            }

            // Four quick hops play while the shrink below waits its quarter second.
            LeanTween.moveLocalY(this.gameObject, this.transform.localPosition.y + 1, 0.2f)
                .setEase(LeanTweenType.easeInOutQuad)
                .setLoopPingPong()
                .setRepeat(4);

            LeanTween.scale(this.gameObject, Vector3.zero, duration)
                .setDelay(waitDelay)
                .setEase(LeanTweenType.easeInElastic)
                .setOnComplete(() =>
                {
                    SoundManager.PlaySFX("add_move");

                    // CreateEffect may have returned null, and OnDestroy clears this field.
                    if(_claimedEffect != null)
                    {
                        _claimedEffect.StopEffect();
                        LeanTween.scale(_claimedEffect.gameObject, Vector3.zero, 0.25f);
                    }
                    
                    ParticleManager.instance.CreateEffect(ParticleManager.instance.StarChestRewardCollectionEndEffect, this.transform.position, this.transform.rotation);
                });
        });
    }

    public void DismissReward()
    {
        LeanTween.cancel(this.gameObject);
        // Index 0 leaves at once and index 3 after 0.15 seconds, so rewards vanish one after
        // another.
        LeanTween.delayedCall(this.gameObject, _rewardIndex * 0.05f, () =>
        {
            LeanTween.scale(this.gameObject, Vector3.zero, 0.05f)
                .setOnComplete(() =>
                {
                    GameObject.Destroy(this.gameObject);
                });
            SoundManager.PlaySFX("dismiss_reward");
        });
    }

    private void ResetReward()
    {
        // Hides the reward at zero scale and stops its idle effect and tweens.
        this.transform.localScale = Vector3.zero;
        if(IdleEffect != null)
        {
            IdleEffect.StopEffect();
        }
        LeanTween.cancel(this.gameObject);
    }

    public void OnDestroy()
    {
        LeanTween.cancel(this.gameObject);
        if(_claimedEffect != null)
        {
            // The claim effect is a separate object and is destroyed along with this reward.
            UnityEngine.Object.Destroy(_claimedEffect.gameObject);
            _claimedEffect = null;
        }
    }
}
