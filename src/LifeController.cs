using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Handler for up-keeping the lives HUD.
/// </summary>
public class LifeController : MonoBehaviour 
{    
    /// <summary>
    /// Event payload for LIVES_CHANGED. Any other payload is read as a change of zero.
    /// </summary>
    public struct LivesData {
        public int OldLives;
        public int NewLives;
    }
    /// <summary>
    /// Controller of our status menu.
    /// </summary>
    public StatusMenu MenuController;
    /// <summary>
    /// The sprite of the turnip that creates contrast when counting lives.
    /// </summary>
    public UnityEngine.UI.Image BackerSprite;
    /// <summary>
    /// The label that displays how many lives the player has.
    /// </summary>
    public UnityEngine.UI.Text LifeAmountLabel;
    /// <summary>
    /// The label displaying time until next life regeneration.
    /// </summary>
    public UnityEngine.UI.Text LifeTimerLabel;
    /// <summary>
    /// Whether lives are currently being counted and animated.
    /// </summary>
    private bool _livesTicking = false;
    /// <summary>
    /// Symbol shown instead of the lives count while a happy hour event is active.
    /// </summary>
    public GameObject InfinitySymbol;
    public GameObject HeartGroup;
    /// <summary>
    /// Whether to ignore WorldEvent.LIVES_CHANGED triggers and handle Lives movement manually
    /// </summary>
    private bool _disableAutoUpdate = false;
    /// <summary>
    /// Name of the lives parameter on the status panel animator.
    /// </summary>
    private string _animLives = "Lives";
    /// <summary>
    /// Count of live changes encountered when already processing lives.
    /// </summary>
    private Queue<int> _ticks;

    /// <summary>
    /// Set whether to ignore WorldEvent.LIVES_CHANGED triggers and handle Lives movement manually
    /// </summary>
    /// <value><c>true</c> to disable automatic updates; otherwise, <c>false</c>.</value>
    public bool DisableAutoUpdate
    {
        get
        {
            return _disableAutoUpdate;
        }
        set
        {
            _disableAutoUpdate = value;
        }
    }

    void Start() 
    {
        // Connect the listeners.
        WorldEventManager.RegisterForEvent(WorldEventType.LIVES_CHANGED, OnLifeChanged);
        WorldEventManager.RegisterForEvent(WorldEventType.HAPPY_HOUR_EVENT_CHANGED, OnLifeChanged);
        WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
        // The queue must exist before the OnLifeChanged call below, because ChangeLives enqueues
        // into it.
        _ticks = new Queue<int>();
        _livesTicking = false;
        LivesData data;
        data.OldLives = DeviceState.GetLives();
        data.NewLives = DeviceState.GetLives();
        // Old and new are equal, so the diff is 0. TickMoves(0) finds the queue empty and writes
        // the real lives count into the label. This is how the label gets its first value.
        this.OnLifeChanged(data);
    }

    /// <summary>
    /// Updates the lives display count.
    /// </summary>
    /// <param name="param">Param.</param>
    public void OnLifeChanged(object param = null)  
    {        
        var oldLives = 0;
        var newLives = 0;
        // Events without LivesData, such as HAPPY_HOUR_EVENT_CHANGED, leave both values at 0. They
        // only refresh the symbol, timer, backer and animator.
        if (param != null && param.GetType() == typeof(LivesData)) {
            LivesData lifeData = (LivesData) param;
            oldLives = lifeData.OldLives;
            newLives = lifeData.NewLives;
        }

        if (!_disableAutoUpdate) {
            this.ChangeLives(oldLives, newLives);
        }
    }

    /// <summary>
    /// Animates ticking up the new lives value.
    /// </summary>
    /// <param name="oldValue">The lives before recent change.</param>
    /// <param name="newValue">The updated lives count.</param>
    /// <param name="delay">The delays before starting the animation.</param>
    public void ChangeLives(int oldValue, int newValue, float delay = 0f)
    {
        if (LifeAmountLabel != null && InfinitySymbol != null)
        {
            HappyHourEvent happyHour = ServiceManager.SocialEventsManager.GetActiveEvent<HappyHourEvent>();
            if (happyHour != null)
            {
                InfinitySymbol.SetActive(true);
                LifeAmountLabel.gameObject.SetActive(false);
            }
            else
            {
                InfinitySymbol.SetActive(false);
                LifeAmountLabel.gameObject.SetActive(true);
                // The first diff is enqueued and then dequeued straight away, and run directly.
                // Diffs that arrive while ticking stay queued and run in order when the current
                // one finishes. Example: 3→5 gives +2, which ticks the label 4 then 5, 0.15s
                // apart.
                int diff = newValue - oldValue;
                _ticks.Enqueue(diff);
                if (!_livesTicking) {
                    _livesTicking = true;
                    _ticks.Dequeue();

                    LeanTween.delayedCall(this.gameObject, delay, () =>
                    {
                        TickMoves(diff);
                    });
                }
            }

        }

        if (LifeTimerLabel != null)
        {
            HappyHourEvent ev = ServiceManager.SocialEventsManager.GetActiveEvent<HappyHourEvent>();
            if (ev != null)
            {
                // During happy hour the timer shows the event's remaining time, not the refill
                // countdown.
                setTimerLabel(ev.TimeLeft());
            }
            else if (DeviceState.GetLives() >= GameConfig.instance.DEFAULT_LIVES_COUNT) {
                LifeTimerLabel.text = Localizer.Key("lives_full");
            }
            else
            {
                // Let's update the label without waiting for 1 sec
                setTimerLabel(ServiceManager.LifeManager.TimeLeft());
            }
        }

        // Always make sure the turnip color accurately reflects # of lives at the END.
        UpdateBacker();

        if (MenuController != null && MenuController.PanelAnimator != null) {
            // Driven by the stored lives, not the label, so the animator sees the final value
            // before ticking finishes.
            MenuController.PanelAnimator.SetInteger(_animLives, DeviceState.GetLives());
        }
    }

    /// <summary>
    /// Performs the animation of incrementing lives up, making a tick noise, and turning the icon bigger.
    /// </summary>
    /// <param name="add">The amount of lives we will continue to add.</param>
    private void TickMoves(int add)
    {
        if (add > 0)
        {
            if (LifeAmountLabel != null)
            {
                int currInt = 0;
                // The label must hold a plain integer. The idle branch below rewrites it from
                // DeviceState once ticking ends.
                var success = Int32.TryParse(LifeAmountLabel.text, out currInt);
                Assert.That(success, "TextLabel corrupted!");
                int newVal = currInt + 1;

                SoundManager.PlaySFX("add_move");
                LeanTween.delayedCall(this.gameObject, .15f, () =>
                {
                    if (HeartGroup == null) {
                        var child = transform.Find("HeartGroup");
                        if (child != null) {
                            HeartGroup = child.gameObject;
                        }
                    }

                    if (HeartGroup != null) {
                        // Cancel any of its actions, to prevent cases where rapid deletion/re-addition of moves
                        // leads to the icon having messed sizes.
                        LeanTween.cancel(HeartGroup);
                        LeanTween.scale(HeartGroup, Vector3.one * 1.3f, .075f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
                            {
                                LeanTween.scale(HeartGroup, Vector3.one, .3f).setEase(LeanTweenType.easeOutElastic);
                            });
                        LifeAmountLabel.text = newVal.ToString();
                        // Recursion steps one life per 0.15s delay. When add reaches 0, the next
                        // queued diff is picked up.
                        TickMoves(add - 1);
                    }
                });
            }
        }
        else if (add < 0)
        {
            int currInt = 0;
            var success = Int32.TryParse(LifeAmountLabel.text, out currInt);
            Assert.That(success, "TextLabel corrupted!");
            // Losses are applied in one step, with no per-life animation. Example: label 5, add -2
            // → 3.
            int newVal = currInt + add;
            LifeAmountLabel.text = newVal.ToString();
            TickMoves(0);
        }
        else if (_ticks.Count > 0)
        {
            int count = _ticks.Dequeue();
            // A zero delay defers the next diff to a LeanTween callback instead of recursing
            // straight into it.
            LeanTween.delayedCall(this.gameObject, 0f, () =>
                {
                    TickMoves(count);
                });
        }
        else
        {
            _livesTicking = false;
            if (LifeAmountLabel != null) {
                // Resyncs the label with the stored value in case a tick was skipped or the label
                // drifted.
                LifeAmountLabel.text = DeviceState.GetLives().ToString();
            }
            // The manual-update mode set through DisableAutoUpdate lasts only until the queue
            // drains.
            _disableAutoUpdate = false;
        }
    }

    /// <summary>
    /// Pushes the move and timer format to the UI.
    /// </summary>
    /// <param name="param">Param.</param>
    private void onTick(object param = null)
    {
        HappyHourEvent ev = ServiceManager.SocialEventsManager.GetActiveEvent<HappyHourEvent>();
        if (ev != null)
        {
            var timeleft = ev.TimeLeft();
            setTimerLabel(timeleft);

            if (InfinitySymbol != null && !InfinitySymbol.activeSelf)
            {
                InfinitySymbol.SetActive(true);
                LifeAmountLabel.gameObject.SetActive(false);
            }
        }
        else if (DeviceState.GetLives() >= GameConfig.instance.DEFAULT_LIVES_COUNT &&
            LifeTimerLabel != null) {
            LifeTimerLabel.text = Localizer.Key("lives_full");
        }
        else
        {
            var timeLeft = ServiceManager.LifeManager.TimeLeft();
            // m3a-519 maintain handle edge case where lives don't restore when
            // time hits zero while the game is active
            if (timeLeft.TotalSeconds == 0 
                && DeviceState.GetLives() < GameConfig.instance.DEFAULT_LIVES_COUNT) {
                DeviceState.SetLivesTimestamp(Util.GetUTCSeconds());
                DeviceState.AddLives(1);
            }
            setTimerLabel(timeLeft);
        }
    }

    /// <summary>
    /// Sets the formatted message to the lives UI label.
    /// </summary>
    /// <param name="timespan">Timespan.</param>
    private void setTimerLabel(TimeSpan timespan)
    {
        if (LifeTimerLabel != null)
        {
            // At least one hour but under a day uses the smaller font. Example: 1h05m → 10, 45m →
            // 15, 2 days → 15.
            if (timespan.Hours > 0 && timespan.Days == 0)
            {
                LifeTimerLabel.fontSize = 10;
            }
            else
            {
                LifeTimerLabel.fontSize = 15;
            }
            LifeTimerLabel.text = Util.GetTimerString(timespan);
        }
    }

    /// <summary>
    /// Update the lives bubble if we are max or none.
    /// </summary>
    private void UpdateBacker()
    {
        var lives = DeviceState.GetLives();
        if (BackerSprite != null) {
            // At or above DEFAULT_LIVES_COUNT counts as full, and zero or below counts as empty.
            // Everything else gets the normal tint.
            if (lives >= GameConfig.instance.DEFAULT_LIVES_COUNT)
            {
                BackerSprite.color = new Color(1f, .874f, .698f); // orange
            }
            else if (lives <= 0)
            {
                BackerSprite.color = new Color(.914f, .647f, .576f); // red
            }
            else
            {
                BackerSprite.color = new Color(1f, .957f, .823f); // normal
            }
        }
    }

    public void OnDestroy()
    {
        WorldEventManager.UnRegisterForEvent(WorldEventType.LIVES_CHANGED, OnLifeChanged);
        WorldEventManager.UnRegisterForEvent(WorldEventType.HAPPY_HOUR_EVENT_CHANGED, OnLifeChanged);
        WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
        // Drops pending tick callbacks so they don't touch labels after destruction.
        LeanTween.cancel(this.gameObject);
    }

}
