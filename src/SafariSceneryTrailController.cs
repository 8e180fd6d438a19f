/*
 * Shows a trail between two times measured from a PlayTrailEffect call, and keeps it hidden from
 * Awake onward.
 */
using UnityEngine;

public class SafariSceneryTrailController : MonoBehaviour
{
    public float StartTime;
    public float DisableTime;

    public TrailRenderer trail;

    void Awake()
    {
        disableTrail();
    }

    public void PlayTrailEffect()
    {
        // The trail is scheduled only when 0 <= StartTime < DisableTime. For example, 0.5 and 2.0
        // show it from 0.5 s to 2.0 s after the call.
        if(StartTime >= 0f && DisableTime > StartTime)
        {
            LeanTween.delayedCall(this.gameObject, StartTime, enableTrail);
            LeanTween.delayedCall(this.gameObject, DisableTime, disableTrail);
        }
    }

    private void enableTrail()
    {
        if(trail != null)
        {
            trail.gameObject.SetActive(true);
        }
    }

    private void disableTrail()
    {
        if (trail != null)
        {
            trail.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        LeanTween.cancel(this.gameObject);
    }
}
