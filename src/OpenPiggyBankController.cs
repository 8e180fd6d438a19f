/*
 * Shows a piggy bank being opened and pays out the banked currency. Init records the amount, shows
 * the currency total from before opening, and asynchronously spawns one chest prefab for each tier
 * up to the tier the amount reaches, showing only the largest. OpenBank then runs once: it emits
 * coins over two seconds, shrinks through the chests from largest to smallest, counts the top
 * label up to the current currency and a plus label up from zero, then scales the bank away and
 * pops the menu. Init must run before OpenBank, or _chestObjList stays null and no chests animate.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenPiggyBankController : MonoBehaviour
{

    public Canvas MainCanvas;

    public Transform BankParent;
    public Text CurrencyTopLabel;
    public Text CurrencyPlusLabel;
    public GameObject TapOpenLabel;

    public ParticleSystem CoinsFlyingEffect;
    public EffectController CelebrationEffect;
    public Transform CoinsFlyingDestination;

    /// <summary>
    /// Filled by tier index in the spawn callbacks of LoadPig, from 0 (small) up to the loaded
    /// tier; a slot stays null until its asset arrives.
    /// </summary>
    private GameObject[] _chestObjList;

    /// <summary>
    /// Guards OpenBank so that a repeated call does nothing.
    /// </summary>
    private bool _opened = false;
    private int _bankAmount = 0;

    private const string COIN_SLOT_LOC = "CoinLocator";

    // Use this for initialization
    public void Init(int amount)
    {
        SoundManager.PlaySFX("open_chest_menu");

        _bankAmount = amount;

        if (CurrencyTopLabel != null)
        {
            // The player's currency already includes the bank amount, so subtracting gives the
            // total before opening; for example, 500 currency and an amount of 120 shows 380,
            // which OpenBank later counts back up to 500.
            CurrencyTopLabel.text = (PlayerState.GetHardCurrency() - amount).ToString();
        }

        if (MainCanvas != null)
        {
            MainCanvas.worldCamera = CameraManager.GetUICamera();
            MainCanvas.planeDistance = 10;
        }

        if (CoinsFlyingEffect != null)
        {
            ParticleGravitateToPoint2D grab = CoinsFlyingEffect.GetComponent<ParticleGravitateToPoint2D> ();

            if (grab != null)
            {
                // Coin particles are pulled toward the destination's world position as captured
                // here; CoinsFlyingDestination is dereferenced unchecked, so it must be assigned
                // whenever the effect has this component.
                grab.DestPoint = CoinsFlyingDestination.position;
            }
        }

        // Spawn the chest loaded with the correct amount
        LoadPig();
	}

    /// <summary>
    /// Picks a tier from the banked amount and spawns every chest up to and including it.
    /// </summary>
    private void LoadPig()
    {
        // Thresholds are checked largest first, so the first one met wins; an amount equal to the
        // gold threshold but below MaxCoins gives 2, and anything below the silver threshold, zero
        // included, stays at tier 0.
        int boxLevelToLoad = 0;

        /* Open largest possible box based on collected amount */
        if (_bankAmount >= GameConfig.instance.PiggyBank.MaxCoins)
        {
            boxLevelToLoad = 3;
        }
        else if (_bankAmount >= GameConfig.instance.PiggyBank.GoldThresholdAmount)
        {
            boxLevelToLoad = 2;
        }
        else if (_bankAmount >= GameConfig.instance.PiggyBank.SilverThresholdAmount)
        {
            boxLevelToLoad = 1;
        }

        string[] chestNameList = { "PfPiggyBank_small.prefab", "PfPiggyBank_medium.prefab", "PfPiggyBank_large.prefab", "PfPiggyBank_full.prefab" };

        // One slot per tier up to the chosen one, so tier 2 allocates three slots and spawns the
        // small, medium and large chests.
        _chestObjList = new GameObject[boxLevelToLoad + 1];

        if (chestNameList != null && boxLevelToLoad < chestNameList.Length)
        {
            for (int i = 0; i <= boxLevelToLoad; ++i)
            {
                string itemName = chestNameList[i];

                // Each spawned chest is placed into its slot by matching its name in the callback,
                // not by the loop variable.
                AssetLoader.Spawn <AssetLoader>(this.gameObject, itemName, 
                    delegate(GameObject chestObj) {
                    
                                // The check on this uses Unity's overloaded equality, so the
                                // callback does nothing if the controller was destroyed before the
                                // asset arrived.
                                if (chestObj != null && this != null && BankParent != null)
                                {
                                    Animation anim = chestObj.GetComponentInChildren<Animation>();

                                    chestObj.transform.SetParent(BankParent.transform);
                                    chestObj.transform.localPosition = Vector3.zero;
                                    chestObj.transform.localRotation = Quaternion.identity;

                                    Util.SetLayerAll(chestObj, LayerMask.NameToLayer("AnimalUI"));

                                    if (anim != null)
                                    {
                                        anim.Play("Idle");
                                    }

                                    // Every chest starts hidden at zero scale, and only the one
                                    // matching boxLevelToLoad is restored below, so the smaller
                                    // tiers wait hidden until OpenBank.
                                    chestObj.transform.localScale = Vector3.zero;

                                    // Stripping the clone suffix here and the extension below lets
                                    // an instance named "PfPiggyBank_medium(Clone)" match index 1.
                                    string chestName = chestObj.name.Replace("(Clone)", string.Empty);

                                    for (int j = 0; j < chestNameList.Length; ++j)
                                    {
                                        if (chestNameList != null && j < chestNameList.Length && chestNameList[j].Replace(".prefab", string.Empty) == chestName)
                                        {
                                            _chestObjList[j] = chestObj;

                                            if (j == boxLevelToLoad)
                                            {
                                                chestObj.transform.localScale = Vector3.one;
                                            }
                                        }
                                    }
                                }
                            });
            }
        }
    }

    /// <summary>
    /// Runs the opening sequence at most once; every timing below derives from tweenTime.
    /// </summary>
    public void OpenBank()
    {
        if (!_opened)
        {
            _opened = true;

            SoundManager.PlaySFX("level_nodes_appear");
            SoundManager.PlaySFX("animal_rank_up");

            float emissionRate = 5.0f;
            float tweenTime = 2.0f;

            // At 5 per second over 2 seconds this gives 10 particles, one scheduled every 0.2
            // seconds from 0 to 1.8.
            float totalParticles = tweenTime / (1.0f / emissionRate);

            if (CelebrationEffect != null)
            {
                CelebrationEffect.PlayEffect();
            }

            for (int i = 0; i < totalParticles; ++i)
            {
                LeanTween.delayedCall(this.gameObject, i * (1.0f / emissionRate),
                        () =>
                        {
                            if (CoinsFlyingEffect != null)
                            {
                                CoinsFlyingEffect.Emit(1);
                            }
                        });
            }

            if (_chestObjList != null)
            {
                // Swap out current box for next smallest
                for (int i = 0; i < _chestObjList.Length; ++i)
                {
                    // Splits the tween time evenly across the chests; with four chests, each swap
                    // lasts 0.5 seconds.
                    float swapDelay = tweenTime / _chestObjList.Length;
                    int currentIndex = i;

                    // Loop through each chest in the list and transition into the next smallest until we are down to the initial small
                    // chest
                    LeanTween.delayedCall(this.gameObject, swapDelay * i,
                        () =>
                        {
                            int lastIndex = _chestObjList.Length - 1;

                            // Reverses the order so the largest chest animates first; with four
                            // chests, i = 0 handles index 3 and i = 3 handles index 0.
                            int nextIndex = lastIndex - currentIndex;

                            if (nextIndex >= 0 && nextIndex < _chestObjList.Length)
                            {
                                GameObject currentChest = _chestObjList[nextIndex];

                                if (currentChest != null)
                                {
                                    GameObject coinSlot = Util.FindChildRecursive(currentChest, COIN_SLOT_LOC);

                                    if (coinSlot != null)
                                    {
                                        if (CoinsFlyingEffect != null)
                                        {
                                            // Moves the coin emitter onto the current chest's coin
                                            // slot, so coins come out of whichever chest is
                                            // showing.
                                            CoinsFlyingEffect.transform.SetParent(coinSlot.transform);
                                            CoinsFlyingEffect.transform.localPosition = Vector3.zero;
                                            CoinsFlyingEffect.transform.localRotation = Quaternion.identity;
                                            CoinsFlyingEffect.transform.localScale = Vector3.one;
                                        }
                                    }

                                    // Makes the chest visible at full size before it tweens to its
                                    // tier factor.
                                    currentChest.transform.localScale = Vector3.one;

                                    LeanTween.scale(currentChest, Vector3.one * getPiggyScaleAmount(nextIndex), swapDelay).setOnComplete(
                                    () =>
                                    {
                                        // Each chest except the smallest is hidden once its tween
                                        // ends, which leaves the small chest on screen for the
                                        // close.
                                        if (nextIndex > 0)
                                        {
                                            currentChest.transform.localScale = Vector3.zero;
                                        }
                                    });
                                }
                            }
                        });
                }

                foreach (GameObject entry in _chestObjList)
                {
                    if (entry != null)
                    {
                        Animation bankAnim = entry.GetComponentInChildren<Animation>();

                        if (bankAnim != null)
                        {
                            bankAnim.Play("Coin_Release");

                            AnimationClip releaseAnim = bankAnim.GetClip("Coin_Release");

                            float clipTime = 0f;

                            if (releaseAnim != null)
                            {
                                clipTime = releaseAnim.length;
                            }

                            // Waits for a whole number of release cycles covering the tween; a 0.8
                            // second clip gives ceil(2 / 0.8) = 3 cycles, 2.4 seconds, before
                            // returning to Idle.
                            LeanTween.delayedCall(this.gameObject, Mathf.Ceil(tweenTime / clipTime) * clipTime, () =>
                                {
                                    bankAnim.Play("Idle");
                                });
                        }
                    }
                }
            }

            // The same total Init displayed before opening, so the count runs from there to the
            // current currency.
            int startCoins = PlayerState.GetHardCurrency() - _bankAmount;

            if (CurrencyTopLabel != null)
            {
                // The scale-out and ClosePanel are chained to this tween's completion, so this
                // path closes the panel only when CurrencyTopLabel is assigned.
                LeanTween.value(CurrencyTopLabel.gameObject, (float)startCoins, (float)PlayerState.GetHardCurrency(), tweenTime).setEase(
                    LeanTweenType.easeOutQuad).setOnUpdate(TopCallback).setOnComplete(
                    () =>
                    {
                        if (BankParent != null)
                        {
                            // After a half-second pause, shrinks the bank away over 0.35 seconds,
                            // while ClosePanel follows one second after the count ends.
                            LeanTween.scale(this.BankParent.gameObject, Vector3.zero, 0.35f).setDelay(0.5f).setEase(LeanTweenType.easeInBack);
                        }

                        Util.Invoke(this, ClosePanel, 1.0f);
                    });
            }

            if (CurrencyPlusLabel != null)
            {
                CurrencyPlusLabel.gameObject.SetActive(true);
                LeanTween.value(CurrencyPlusLabel.gameObject, 0f, (float)_bankAmount, tweenTime).setEase(
                    LeanTweenType.easeOutQuad).setOnUpdate(PlusCallback);
            }

            if (TapOpenLabel != null)
            {
                TapOpenLabel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// End scale of the swap tween for each tier, from 0 small to 3 full; any other index keeps
    /// 1.0.
    /// </summary>
    private float getPiggyScaleAmount(int currentChest)
    {
        float scale = 1.0f;

        if (currentChest == 3)
            scale = 0.885f;
        else if (currentChest == 2)
            scale = 0.93f;
        else if (currentChest == 1)
            scale = 0.85f;
        else if (currentChest == 0)
            scale = 0.9f;

        return scale;
    }

    private void TopCallback(float value)
    {
        if (CurrencyTopLabel != null)
        {
            // Rounds the tweened float so the label only ever shows whole numbers during the
            // count.
            CurrencyTopLabel.text = ((int)Mathf.RoundToInt(value)).ToString ();
        }
    }

    private void PlusCallback(float value)
    {
        if (CurrencyPlusLabel != null)
        {
            CurrencyPlusLabel.text = "+" + (int)Mathf.RoundToInt(value);
        }
    }

    private void ClosePanel()
    {
        SoundManager.PlaySFX("popup_close");

        MenuManager.PopMenu(this.gameObject, 0.25f);
    }

    /// <summary>
    /// Cancels tweens on every object this controller tweens or schedules on, so no delayed
    /// callback runs after destruction; chest slots still null because their spawn never arrived
    /// are skipped.
    /// </summary>
    private void OnDestroy()
    {
        LeanTween.cancel(this.gameObject);

        if (BankParent != null)
        {
            LeanTween.cancel(this.BankParent.gameObject);
        }

        if (CurrencyPlusLabel != null)
        {
            LeanTween.cancel(CurrencyPlusLabel.gameObject);
        }

        if (CurrencyTopLabel != null)
        {
            LeanTween.cancel(this.CurrencyTopLabel.gameObject);
        }

        if (_chestObjList != null)
        {
            foreach (GameObject entry in _chestObjList)
            {
                if (entry != null)
                {
                    LeanTween.cancel(entry);
                }
            }
        }
    }
}
