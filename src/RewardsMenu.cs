/*
 * Shows a reward screen in which a gift box drops into place and opens, then the reward cluster
 * grows and slides up, after which a tap closes the menu. Start spawns the box under
 * ContainerLocator and starts the intro tweens. Init supplies the rewards, the texts and the box
 * type. The first tap during the intro hurries it along, and any tap after finishAnimation shrinks
 * the rewards and pops the menu. Tween ids are kept so skipAnimation can cancel or speed up each
 * stage, and an optional upsell panel raises an event when its purchase succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RewardsMenu : MonoBehaviour {

    [Header("Reward Objects")]
    public Transform ContainerLocator;
    public RewardCluster RewardCluster;
    public GameObject IdleEffect;

    /// <summary>
    /// The spawned gift box, or null if the prefab could not be spawned, in which case animateIn
    /// never runs.
    /// </summary>
    protected GameObject containerObj;

    [Header("Text")]
    public Text TitleText;
    public Text SubText;
    public Text BelowText;

    protected int prevBalance;

    private int animateInTweenId;
    private int delayOpenTweenId;
    private int delayRewardsTweenId;
    private int translateRewardsTweenId;
    private int scaleRewardsTweenId;

    /// <summary>
    /// Only the first tap before the intro ends skips it. Later taps do nothing until
    /// animationFinished is set.
    /// </summary>
    private int numTaps;
    private bool animationFinished;

    /// <summary>
    /// Read by loadContainer during Start, so Init must be called before Start runs for the box
    /// type to apply.
    /// </summary>
    GiftBoxType _giftBoxType;

    [Header("Upsell")]
    public GameObject UpsellPanel;
    public RewardCluster UpsellRewardCluster;

    private StoreProduct _upsellProduct;

    // Raised when the upsell offered beside the rewards is bought.
    public LANVANIAEvent UpsellCompletedEvent = new LANVANIAEvent();

    protected virtual void Start() {
        Canvas canvas = GetComponentInChildren<Canvas>();
        if (canvas != null) {
            canvas.worldCamera = CameraManager.GetUICamera();
            canvas.planeDistance = 9;
        }

        loadContainer();

        SoundManager.PlaySFX("open_chest_menu");
    }

    /// <summary>
    /// A null title or subtitle hides that text object instead of keeping whatever text it already
    /// had.
    /// </summary>
    public void Init(List<RedeemableItem> rewards, string title = null, string subtitle = null, GiftBoxType giftBoxType = GiftBoxType.NONE) {

        if (RewardCluster != null) {
            RewardCluster.Init(rewards);
        }

        if (TitleText != null) {
            if (title != null) {
                TitleText.text = title;
            } else {
                TitleText.gameObject.SetActive(false);
            }
        }

        if (SubText != null) {
            if (subtitle != null) {
                SubText.text = subtitle;
            } else {
                SubText.gameObject.SetActive(false);
            }
        }

        _giftBoxType = giftBoxType;


    }

    /// <summary>
    /// Offers the upsell rewards for the product beside the rewards.
    /// </summary>
    public void InitUpsell(List<RedeemableItem> upsellRewards, StoreProduct product) {
        // A null product hides the panel and makes UpsellPressed do nothing.
        _upsellProduct = product;
        if (UpsellRewardCluster != null && upsellRewards != null) {
            UpsellRewardCluster.Init(upsellRewards);
        }
        if (UpsellPanel != null) {
            UpsellPanel.SetActive(product != null);
        }
    }

    /// <summary>
    /// The upsell's buy button: a purchase that succeeds completes the upsell.
    /// </summary>
    public void UpsellPressed() {
        if (_upsellProduct != null) {
            // Only a succeeded result hides the panel and raises UpsellCompletedEvent. Any other
            // result leaves the panel shown.
            ServiceManager.PurchaseService.Purchase(_upsellProduct, (PurchaseResult result) => {
                if (result.Type == PurchaseResultType.Succeeded) {
                    if (UpsellPanel != null) {
                        UpsellPanel.SetActive(false);
                    }
                    UpsellCompletedEvent.Invoke();
                }
            }, true);
        }
    }

    protected virtual void loadContainer() {
        // The box is placed at local y 350, above the resting y of -22 that animateIn drops it to.
        containerObj = Util.SpawnFromPrefab("Prefabs/GiftBox", Vector3.zero, new Quaternion());
        if (containerObj != null) {
            containerObj.transform.SetParent(ContainerLocator);
            containerObj.transform.localPosition = new Vector3(0, 350, -75);
            containerObj.transform.localScale = Vector3.one * 75f;
            containerObj.transform.rotation = Quaternion.Euler(new Vector3(15, -145, 10));
            Giftbox gb = containerObj.GetComponent<Giftbox>();
            if (gb != null) {
                gb.SetType( _giftBoxType );
            }
            animateIn();
        }

    }

    /// <summary>
    /// Once finishAnimation has run, every tap starts the exit, since animationFinished is never
    /// cleared.
    /// </summary>
    public virtual void Tap(Button self) {

        numTaps++;

        if (animationFinished) {
            animateOut();
        } else if (numTaps == 1) {
            skipAnimation();
        }

    }

    protected virtual void animateIn() {
        // Timeline: the box drops for 1.5 s and opens at 1.5 s. The rewards start at 2.5 s and
        // take 0.75 s, so finishAnimation runs at about 3.25 s.
        animateInTweenId = LeanTween.moveLocal(containerObj, new Vector3(0, -22.0f, -75), 1.5f).setEase(LeanTweenType.easeOutBounce).id;

        delayOpenTweenId = LeanTween.delayedCall(gameObject, 1.5f, animateOpen).id;

        // Without a cluster or layout, no tween calls finishAnimation; only skipAnimation reaches
        // it directly.
        if (RewardCluster != null && RewardCluster.ActiveLayout != null) {

            RewardCluster.gameObject.SetActive(true);

            scaleRewardsTweenId = LeanTween.scale(RewardCluster.ActiveLayout, Vector3.one, 0.75f).setEase(LeanTweenType.easeOutBack).setDelay(2.5f).id;
            translateRewardsTweenId = LeanTween.moveLocalY(RewardCluster.ActiveLayout, 120, 0.75f).setEase(LeanTweenType.easeOutBack).setDelay(2.5f).setOnComplete(finishAnimation).id;

            // Each reward view gets its own active copy of IdleEffect as a child.
            RewardView[] views = RewardCluster.ActiveLayout.GetComponentsInChildren<RewardView>();
            foreach (RewardView view in views) {
                if (IdleEffect != null) {
                    GameObject obj = Instantiate(IdleEffect, view.transform);
                    obj.SetActive(true);
                    EffectController effect = obj.gameObject.GetComponent(typeof(EffectController)) as EffectController;
                    if (effect != null) {
                        effect.PlayEffect();
                    }
                }
            }

        }

    }

    protected virtual void skipAnimation() {
        // A description is found only while the drop tween is still tracked. The box is then
        // snapped to the position the drop would have reached.
        LTDescr animateInTween = LeanTween.description(animateInTweenId);
        if (animateInTween != null) {
            animateInTween.cancel();
            containerObj.transform.localPosition = new Vector3(0, -22.0f, -75);
        }

        LTDescr delayOpenTween = LeanTween.description(delayOpenTweenId);
        if (delayOpenTween != null) {
            delayOpenTween.cancel();
        }

        if (containerObj != null) {
            Giftbox box = containerObj.GetComponent<Giftbox>();
            if (box != null) {
                // Open is called whether or not the delayed open already ran, and Skip follows it.
                box.Open();
                box.Skip();
            }
        }

        LTDescr scaleRewardsTween = LeanTween.description(scaleRewardsTweenId);
        if (scaleRewardsTween != null) {
            // The reward tweens are hurried rather than cancelled, so the translate tween's
            // onComplete still calls finishAnimation.
            scaleRewardsTween.delay = 0;
        }

        LTDescr translateRewardsTween = LeanTween.description(translateRewardsTweenId);
        if (translateRewardsTween != null) {
            translateRewardsTween.delay = 0;
        }

        // Covers the case where no reward tween exists to finish the intro.
        if (RewardCluster == null || RewardCluster.ActiveLayout == null) {
            finishAnimation();
        }

    }

    protected virtual void finishAnimation() {
        animationFinished = true;

        if (BelowText != null) {
            BelowText.gameObject.SetActive(true);
        }
    }

    protected virtual void animateOpen() {

        if (containerObj != null) {
            Giftbox box = containerObj.GetComponent<Giftbox>();

            if (box != null) {
                box.Open();
            }

        }

        SoundManager.PlaySFX("chest_open_common");

    }

    protected virtual void animateOut() {
        // The 0.65 s delay matches the 0.65 s shrink of each reward, so the menu pops as they
        // vanish.
        close(.65f);
        if (RewardCluster != null) {
            List<RewardView> rewards = RewardCluster.ActiveRewards;
            if (rewards != null) {
                foreach (RewardView item in rewards) {
                    LeanTween.scale(item.gameObject, Vector3.zero, 0.65f).setEase(LeanTweenType.easeInBack);
                }
            }
        }

    }

    protected virtual void close(float delay = 0) {

        // The call is tied to this object, so OnDestroy's cancel on gameObject drops it if the
        // menu goes first.
        LeanTween.delayedCall(gameObject, delay, () => {
            MenuManager.PopNow("RewardsMenu");

            // HACK: force close the CalendarMenu if found here
            if (MenuManager.GetMenu("CalendarMenu") != null)
            {
                MenuManager.PopNow("CalendarMenu");
            }
        });
    }

    protected virtual void OnDestroy() {
        // Cancels tweens on the menu object (the delayed open and close), the box and the layout,
        // so they do not fire on destroyed objects. The per-reward shrink tweens target the reward
        // objects themselves.
        LeanTween.cancel(gameObject);
        if (containerObj != null) {
            LeanTween.cancel(containerObj);
        }
        if (RewardCluster != null && RewardCluster.ActiveLayout != null) {
            LeanTween.cancel(RewardCluster.ActiveLayout);
        }
    }

}
