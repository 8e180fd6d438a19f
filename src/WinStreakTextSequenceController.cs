/*
 * Plays the win streak text sequence after a short delay and then pops its own menu.
 * AnimateWinStreakText picks the start delay, schedules the display of the streak number with a
 * particle effect and the intro animation, and schedules the exit a fixed time after that start.
 * The fast flag shortens the delays and the move time and doubles the animator speed. OnDestroy
 * cancels the tweens on this object and on the text offset.
 */
using UnityEngine;
using UnityEngine.UI;


public class WinStreakTextSequenceController : MonoBehaviour
{
    public Canvas MyCanvas;
    public Text StreakText;
    public Transform StreakTextOffset;
    public Animator Animator;

    private const string ANIM_NAME = "WinStreakText_Intro";

    public void AnimateWinStreakText(bool fast = false)
    {
        // The start delay is 0.1 s, or 1 s (0.5 s when fast) when the player is not playing from
        // the park and the current level node has win streak rewards.
        float startDelay = 0.1f;
        LevelNode currentLevelNode = null;

        if (!GameManager.CanPlayFromPark())
        {
            //Check for win streak reward before setting exit delay
            //If popup for reward is shown, do not exit until reward popup has been closed
            currentLevelNode = TrackManager.GetLevelNode(PlayerState.CurrentLevel);
            if (currentLevelNode != null && currentLevelNode.HasWinStreakRewards())
            {
                startDelay = 1f;
                if (fast)
                {
                    startDelay = 0.5f;
                }
            }
        }

        float exitDelay = 3.5f;
        if (fast)
        {
            exitDelay = 1.75f;
        }

        // The exit time is counted from this call, so it includes the start delay: a level with
        // rewards and fast set gives 0.5 + 1.75 = 2.25 s.
        exitDelay += startDelay;

        LeanTween.delayedCall_NoObject(startDelay, () =>
        {
            if (StreakText != null && StreakTextOffset != null)
            {
                int streak = PlayerState.GetWinStreak();
                StreakText.text = streak.ToString();

                //NOTE: Do not show if RewardVideoPlayer exists, in Back to Park scenario
                if (!GameManager.CanPlayFromPark() && currentLevelNode != null)
                {
                    ParticleManager.instance.CreateEffect(ParticleManager.instance.WinStreakLevelNodeEffect, currentLevelNode.transform.position, new Quaternion(), -1);
                    SoundManager.PlaySFX("level_unlock");

                    Camera mainCamera = CameraManager.GetCamera();
                    Camera uiCamera = CameraManager.GetUICamera();
                    if (mainCamera != null && uiCamera != null)
                    {
                        // Moves the text offset onto the level node's screen position. The node is
                        // projected through the main camera, given the offset's current depth in
                        // the UI camera and unprojected through the UI camera; the tween that
                        // follows then slides the offset back to its local origin.
                        Vector3 currentLevelPos = mainCamera.WorldToScreenPoint(currentLevelNode.transform.position);
                        currentLevelPos.z = uiCamera.WorldToScreenPoint(StreakTextOffset.transform.position).z;
                        StreakTextOffset.transform.position = uiCamera.ScreenToWorldPoint(currentLevelPos);

                        float moveTime = 0.5f;
                        if (fast)
                        {
                            moveTime = 0.25f;
                        }
                        LeanTween.moveLocal(StreakTextOffset.gameObject, Vector3.zero, moveTime).setEase(LeanTweenType.easeOutQuad);
                    }
                }
                if (Animator != null)
                {
                    // Play runs only if the intro state exists on layer 0.
                    if (Animator.HasState(0, Animator.StringToHash(ANIM_NAME)))
                    {
                        Animator.speed = 1.0f;
                        if (fast)
                        {
                            Animator.speed = 2.0f;
                        }

                        Animator.Play(ANIM_NAME);
                    }
                }

                // The streak sound plays 0.4 s after the text is shown.
                Util.Invoke(this, PlayWinStreakSound, 0.4f);
            }
        });

        Exit(exitDelay);
    }

    // Invoked after a delay from dialog animation.
    private void PlayWinStreakSound()
    {
        SoundManager.PlaySFX("create_butterfly");
    }

    private void Exit(float delay)
    {
        LeanTween.delayedCall(gameObject, delay, delegate ()
        {
            MenuManager.PopNow("WinStreakTextSequence");
        });
    }

    void OnDestroy()
    {
        LeanTween.cancel(gameObject);
        if (StreakTextOffset != null)
        {
            LeanTween.cancel(StreakTextOffset.gameObject);
        }
    }
}
