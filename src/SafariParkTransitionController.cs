using System;
using UnityEngine;

/// <summary>
/// The curtain of leaves drawn over the screen while the game swaps what is behind it. The static
/// calls drive the shared curtain, a menu opened on demand; the park menu and the story intro own
/// a curtain of their own and drive it through the instance calls. Without the curtain menu the
/// callbacks run at once.
/// </summary>
public class SafariParkTransitionController : MonoBehaviour
{
    public const string LEAVES_MENU = "LeavesTransition";

    public Animator TransitionAnimator;
    public float TransitionTime = 0.75f;

    /// <summary>
    /// Set by the park menu when the park it moves to was just unlocked: the transition then ends
    /// on the unlock bubble instead of the park.
    /// </summary>
    public bool SafariNewUnlock { get; set; }

    public LANVANIAEvent TransitionOutFinishedEvent = new LANVANIAEvent();

    /// <summary>
    /// Covers the screen, runs onCovered, then uncovers it unless transitionOut is false (the caller
    /// then ends with TransitionLeavesOut).
    /// </summary>
    public static void TransitionLeavesIn(Action onCovered = null, bool transitionOut = true, bool playSound = true)
    {
        SafariParkTransitionController leaves = getLeaves();
        if (leaves == null)
        {
            onCovered.SafeInvoke();
            return;
        }

        if (playSound)
        {
            SoundManager.PlaySFX("leaves_in");
        }
        leaves.play("In", () =>
        {
            onCovered.SafeInvoke();
            if (transitionOut)
            {
                TransitionLeavesOut();
            }
        });
    }

    /// <summary>
    /// Uncovers the screen. onDone runs before the curtain's menu is popped, so the HUD state the
    /// caller goes on to set is in place when the pop animates the HUD.
    /// </summary>
    public static void TransitionLeavesOut(Action onDone = null)
    {
        GameObject menu = MenuManager.GetMenu(LEAVES_MENU);
        SafariParkTransitionController leaves = menu != null ? menu.GetComponent<SafariParkTransitionController>() : null;
        if (leaves == null)
        {
            onDone.SafeInvoke();
            return;
        }

        SoundManager.PlaySFX("leaves_out");
        leaves.play("Out", () =>
        {
            onDone.SafeInvoke();
            MenuManager.PopMenu(LEAVES_MENU, 0f);
        });
    }

    public static void TransitionLeavesInAndOut(Action onCovered = null)
    {
        TransitionLeavesIn(onCovered, true, true);
    }

    /// <summary>
    /// Swaps one menu for another behind the curtain, without the leaves sound.
    /// </summary>
    public static void TransitionMenuOutAndIn(Action onCovered = null)
    {
        TransitionLeavesIn(onCovered, true, false);
    }

    private static SafariParkTransitionController getLeaves()
    {
        GameObject menu = MenuManager.GetMenu(LEAVES_MENU);
        if (menu == null)
        {
            menu = MenuManager.PushMenu(LEAVES_MENU, true);
        }
        return menu != null ? menu.GetComponent<SafariParkTransitionController>() : null;
    }

    /// <summary>
    /// Opens the park menu's curtain on the park just selected. At the end the menu is told the
    /// transition is over, or shown the new-park bubble when SafariNewUnlock is set.
    /// </summary>
    public void TransitionIn(SafariData park)
    {
        play("In", () =>
        {
            SafariPanelController panel = GetComponentInParent<SafariPanelController>();
            if (panel != null)
            {
                if (SafariNewUnlock)
                {
                    panel.ShowParkUnlock();
                }
                else
                {
                    panel.EndTransition();
                }
            }
        });
    }

    /// <summary>
    /// Closes the curtain and returns how long that takes; TransitionOutFinishedEvent fires at the
    /// end.
    /// </summary>
    public float TransitionOut()
    {
        play("Out", TransitionOutFinishedEvent.Invoke);
        return TransitionTime;
    }

    public void StartTransitionIn()
    {
        play("In", null);
    }

    private void play(string state, Action done)
    {
        gameObject.SetActive(true);
        LeanTween.cancel(gameObject);
        if (TransitionAnimator != null)
        {
            TransitionAnimator.Play(state);
        }
        if (done != null)
        {
            LeanTween.delayedCall(gameObject, TransitionTime, done);
        }
    }

    void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }
}
