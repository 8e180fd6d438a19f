using System;
using UnityEngine;

/// <summary>
/// The timed chest badge is the shortcut on worldmap to get access to the timed chest. 
/// It also notifies you if the chest is available to be opened.
/// </summary>
public class TimedChestBadgeController : MonoBehaviour
{
    /// <summary>
    /// The object to toggle on to show the chest is available
    /// </summary>
    public GameObject NotifObject;

	/// <summary>
	/// The object to toggle on to show an explosion
	/// </summary>
	public GameObject ExplodeFX;

	// Use this for initialization
	void Start ()
    {
        if (NotifObject != null)
        {
            NotifObject.SetActive(false);
        }

        // Runs once right away so the notification matches the timer before the first tick
        // arrives.
        onTick();
        WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
    }

    public void Show(bool show = true, bool firstTime = false)
    {
        // Stops any running scale or delayed call on this object before starting a new one.
        LeanTween.cancel(gameObject);
        if (show)
        {
            transform.localScale = Vector3.zero;
            // Starts from zero so the pop-in waits 0.5 s, then grows over 0.3 s, overshooting
            // slightly with easeOutBack before settling at full size.
            LeanTween.scale(gameObject, Vector3.one, 0.3f).setDelay(0.5f).setEase(LeanTweenType.easeOutBack);

			if (firstTime && ExplodeFX != null)
			{
				ExplodeFX.SetActive(true);
				// The effect hides itself 2 s after it appears.
				LeanTween.delayedCall(gameObject, 2.0f, () =>
					{
						ExplodeFX.SetActive(false);
					});
			}
        }
        else
        {
            LeanTween.scale(gameObject, Vector3.zero, 0.1f);
        }
    }

    void onTick(object param = null)
    {
        if (NotifObject != null)
        {
            TimeSpan timeLeft = ServiceManager.TimedChestManager.TimeLeft();
            // Zero or negative time left means the chest can be opened.
            NotifObject.SetActive((timeLeft.TotalSeconds <= 0));
        }
    }

    public void OnClick()
    {
        MenuManager.PushMenu("TimedChestStore");
    }

    public void OnDestroy()
    {
        LeanTween.cancel(gameObject);
        WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
    }
}
