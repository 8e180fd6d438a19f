/*
 * Plays a rank-up celebration for one animal. Init resets state, floats the animal, fills the
 * labels through Refresh and schedules Animate after an intro delay. Animate drains the progress
 * bar and its count label from the current card cost to zero. When the label tween completes, it
 * either ranks the animal up again and re-runs Animate after a loop delay, or settles on the final
 * rank, shows the player's card progress and, after a touch delay, sets _animDone so Dismiss may
 * close the menu. OnDestroy cancels the tweens and the pending Animate call that these steps
 * start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AnimalRankUpMenuController : MonoBehaviour
{
    public Animator MainAnimator;
    public Canvas MainCanvas;
    public GameObject SpeechBubble;
    public Text RankLabel;
    public Text BannerLabel;
    public Text ProgressLabel;
    public Image ProgressBar;
    public Text TapRevealLabel;
    public Transform EffectLocator;

    private AnimalController _animalController;

    /// <summary>
    /// Set only by the final pass's touch-delay callback. Dismiss ignores taps until then and
    /// clears it again, so a second tap cannot pop the menu twice.
    /// </summary>
    private bool _animDone;

    private int _animalRank;
    private int _cardCost;
    /// <summary>
    /// Snapshot of _cardCost taken at the start of each Animate pass, so ProgressLabelCallback
    /// keeps the denominator of the tier being drained even after Refresh reloads _cardCost.
    /// </summary>
    private int _oldCardCost;
    private string _animalName;

    /// <summary>
    /// Appended to the animal's localization key to form the adjective key inserted into the
    /// tap-reveal text.
    /// </summary>
    private const string _posString = "_pos";

    /// <summary>
    /// Timings in seconds: wait before the first pass, length of each drain (also the rank digit's
    /// delay), gap between chained passes, and wait before taps may dismiss.
    /// </summary>
    private const float _introDelay = 1f;
    private const float _barFillDuration = 1.5f;
    private const float _loopDelay = 2.5f;
    private const float _touchDelay = 3f;

    // main animator
    private const string _mainAnimLoop = "AnimalLevelUpLoop";
    private const string _mainAnimEndBool = "LevelUpDone";

    // animal animator
    private const string _animLoopStart = "LevelUp_Start";
    private const string _animLoop = "LevelUp_Loop";
    private const string _animLoopEnd = "LevelUp_End";

    // misc animator
    private const string _animTransition = "AnimalStoryTransition";

    /// <summary>
    /// Clears counters so a reused instance starts clean and points the canvas at the UI camera.
    /// Starts the animal's start-then-loop animation list and shows the first Refresh, a full bar.
    /// The first drain then begins after _introDelay.
    /// </summary>
    public void Init(AnimalController animal, string animalName)
    {
        _animDone = false;
        _animalRank = 0;
        _cardCost = 0;
        _oldCardCost = 0;

        _animalController = animal;
        _animalName = animalName;
        if (MainCanvas != null)
        {
            MainCanvas.worldCamera = CameraManager.GetUICamera();
        }

        if (_animalController != null)
        {
            _animalController.FloatAnimal(true);
            _animalController.PlayAnimations(new List<string> { _animLoopStart, _animLoop });
        }

        if (!string.IsNullOrEmpty(_animalName) && TapRevealLabel != null)
        {
            string adjectiveKey = AnimalConfig.instance.GetLocKey(_animalName) + _posString;
            TapRevealLabel.text = Localizer.Key("tap_reveal_story", new string[] { Localizer.Key(adjectiveKey) });
        }

        Refresh();

        Util.Invoke(this, Animate, _introDelay);
    }

    /// <summary>
    /// With animFinished false, the bar is shown full and the label as cost / cost, the state just
    /// before a drain. With true, it shows the player's real card count against the next rank's
    /// cost: 3 cards toward a cost of 10 gives fillAmount 0.3 and "3 / 10". delayNumberUpdate holds
    /// the rank digit back until the drain ends. Rank and progress texts stay untouched while rank
    /// or cost is 0.
    /// </summary>
    private void Refresh(bool animFinished = false, bool delayNumberUpdate = false)
    {
        LoadProgress();

        if (RankLabel != null && _animalRank > 0)
        {
            if (delayNumberUpdate)
            {
                // Keyed on the menu object, so the LeanTween.cancel in OnDestroy also drops this
                // pending update.
                LeanTween.delayedCall(gameObject, _barFillDuration, () =>
                {
                    RankLabel.text = _animalRank.ToString();
                });
            }
            else
            {
                RankLabel.text = _animalRank.ToString();
            }
        }

        if (BannerLabel != null && _animalRank > 0)
        {
            BannerLabel.text = Localizer.Key("rank_up_banner", new string[] { _animalRank.ToString() });
        }

        if (animFinished)
        {
            int count = PlayerState.GetAnimalCardCount(_animalName);

            if (ProgressBar != null && _cardCost > 0)
            {
                ProgressBar.fillAmount = (float)count / (float)_cardCost;
            }

            if (ProgressLabel != null && _cardCost > 0 && !string.IsNullOrEmpty(_animalName))
            {
                ProgressLabel.text = count + " / " + _cardCost;
            }
        }
        else
        {
            if (ProgressBar != null)
            {
                ProgressBar.fillAmount = 1f;
            }

            if (ProgressLabel != null && _cardCost > 0)
            {
                ProgressLabel.text = _cardCost + " / " + _cardCost;
            }
        }
    }

    /// <summary>
    /// _cardCost stays 0 when the rank is 0, the thresholds are missing or shorter than the rank,
    /// or the rank has reached the animal's max. Otherwise it is the threshold at index rank − 1,
    /// so rank 2 reads LevelThresholds[1]. With an empty name, the previous rank and cost are kept.
    /// </summary>
    private void LoadProgress()
    {
        if (!string.IsNullOrEmpty(_animalName))
        {
            _animalRank = PlayerState.GetAnimalRank(_animalName);
            _cardCost = 0;

            int maxRank = AnimalConfig.instance.GetAnimalMaxRank(_animalName);
            if (_animalRank > 0 &&
                GameConfig.instance.AnimalLevel.LevelThresholds != null &&
                _animalRank <= GameConfig.instance.AnimalLevel.LevelThresholds.Length &&
                _animalRank < maxRank)
            {
                _cardCost = GameConfig.instance.AnimalLevel.LevelThresholds[_animalRank - 1];
            }
        }
    }

    /// <summary>
    /// One drain pass. It sends the rank-up effect from the rank label toward EffectLocator, starts
    /// the sounds, then tweens the bar 1→0 and the label _oldCardCost→0 over the same duration.
    /// Only the label tween's completion decides whether to chain another pass.
    /// </summary>
    private void Animate()
    {
        EffectController effect = ParticleManager.instance.CreateEffect(ParticleManager.instance.SafariParkAnimalRankUpEffect, RankLabel.transform.position);
        if (effect != null)
        {
            ParticleGravitateToPoint2D particleGrav = effect.GetComponentInChildren<ParticleGravitateToPoint2D>();
            if (particleGrav != null)
            {
                particleGrav.DestPoint = EffectLocator.position;
            }
        }
        SoundManager.PlaySting("animal_rank_up");
        SoundManager.PlaySFX("animal_booster_meter_fills");

        _oldCardCost = _cardCost;

        if (MainAnimator != null)
        {
            MainAnimator.Play(_mainAnimLoop);
        }

        if (ProgressBar != null)
        {
            LeanTween.value(ProgressBar.gameObject, 1f, 0f, _barFillDuration).setOnUpdate(ProgressCallback);
        }

        if (ProgressLabel != null)
        {
            LeanTween.value(ProgressLabel.gameObject, (float)_oldCardCost, 0f, _barFillDuration)
                .setOnUpdate(ProgressLabelCallback)
                .setOnComplete(() =>
                {
                    SoundManager.StopSFX("animal_booster_meter_fills");
                    if (_animalController != null &&
                        _animalController.CanRankUp())
                    {
                        // Reloads the full-bar view with a delayed rank digit before RankUp, then
                        // schedules the next pass after _loopDelay.
                        Refresh(false, true);
                        _animalController.RankUp();
                        Util.Invoke(this, Animate, _loopDelay);
                    }
                    else
                    {
                        // Final pass: taps stay ignored for _touchDelay. Meanwhile the bar and
                        // label switch to actual card progress, the bubble appears and the animal
                        // lands and returns to idle.
                        LeanTween.delayedCall(gameObject, _touchDelay, () =>
                        {
                            _animDone = true;
                        });
                        Refresh(true, true);

                        if (SpeechBubble != null)
                        {
                            SpeechBubble.SetActive(true);
                        }

                        if (_animalController != null)
                        {
                            _animalController.FloatAnimal(false);
                            _animalController.PlayAnimations(new List<string> { _animLoopEnd, "Idle" });
                        }

                        if (MainAnimator != null)
                        {
                            MainAnimator.SetBool(_mainAnimEndBool, true);
                        }
                    }
                });
        }
    }

    private void ProgressCallback(float value)
    {
        if (ProgressBar != null)
        {
            ProgressBar.fillAmount = value;
        }
    }

    private void ProgressLabelCallback(float value)
    {
        if (ProgressLabel != null)
        {
            // Rounds the tweened value, so 7.6 of a cost of 10 shows "8 / 10".
            ProgressLabel.text = Mathf.RoundToInt(value) + " / " + _oldCardCost;
        }
    }

    /// <summary>
    /// Plays the transition, shrinks the bubble over 0.2 s and pops the menu one second later.
    /// </summary>
    public void Dismiss()
    {
        if (_animDone)
        {
            _animDone = false;

            if (MainAnimator != null)
            {
                MainAnimator.Play(_animTransition);
            }

            if (SpeechBubble != null)
            {
                LeanTween.scale(SpeechBubble, Vector3.zero, 0.2f);
            }

            LeanTween.delayedCall(gameObject, 1f, () =>
            {
                MenuManager.PopMenu(gameObject);
            });
        }
    }

    /// <summary>
    /// Cancels tweens on the menu object and on the label, bar, rank label and bubble objects, so
    /// no pending callback runs against the destroyed menu.
    /// </summary>
    private void OnDestroy()
    {
        LeanTween.cancel(gameObject);
        if (ProgressLabel != null)
        {
            LeanTween.cancel(ProgressLabel.gameObject);
        }
        if (ProgressBar != null)
        {
            LeanTween.cancel(ProgressBar.gameObject);
        }
        if (RankLabel != null)
        {
            LeanTween.cancel(RankLabel.gameObject);
        }
        if (SpeechBubble != null)
        {
            LeanTween.cancel(SpeechBubble);
        }

        Util.CancelInvoke(this, Animate);
    }
}
