/*
 * Plays a scenery effect, optionally when the object is enabled, and starts the timed trails in
 * its children. It is skipped once the park step named in CancelAfterUnlockStage is complete.
 */
using UnityEngine;

public class SafariSceneryEffectController : EffectController
{
    public string CancelAfterUnlockStage;
    public bool PlayOnEnable;

    private void OnEnable()
    {
        if(PlayOnEnable)
        {
            PlayEffect();
        }
    }

    public override void PlayEffect()
    {
        bool isStageComplete = true;

        // An empty name never cancels; a completed step turns the flag off and suppresses
        // playback.
        if (!string.IsNullOrEmpty(CancelAfterUnlockStage) && PlayerState.IsParkStepComplete(CancelAfterUnlockStage))
        {
            isStageComplete = false;
        }
        if (isStageComplete)
        {
            base.PlayEffect();

            var trails = GetComponentsInChildren<SafariSceneryTrailController>();
            if (trails != null)
            {
                foreach (var trail in trails)
                {
                    trail.PlayTrailEffect();
                }
            }
        }
    }
}
