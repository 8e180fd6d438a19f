/*
 * Wraps a creature's child Animator and frog locators. GetFrogDestinationPositions copies each
 * locator's local position, or returns null without locators. PlayAnimation plays the state named
 * after the enum value.
 */
using UnityEngine;

public class HippoCreature : SortedModel
{
    public Transform[] FrogLocators;
    public enum CreatureAnimations
    {
        Eat,
        Reveal,
        Shake,
        Submerge,
        SubmergeIdle,
    }

	private Animator MyAnimator;

    protected override void Awake()
    {
        base.Awake();

		MyAnimator = gameObject.GetComponentInChildren<Animator>();
    }

    public Vector3[] GetFrogDestinationPositions()
    {
        Vector3[] frogLocatorPositions = null;
        if (FrogLocators != null)
        {
            frogLocatorPositions = new Vector3[FrogLocators.Length];
            for (int i = 0; i < FrogLocators.Length; i++)
            {
                frogLocatorPositions[i] = FrogLocators[i].localPosition;
            }
        }
        return frogLocatorPositions;
    }

    public void PlayAnimation(CreatureAnimations animName)
    {
        if (MyAnimator != null)
        {
            // The Animator state must match the enum name exactly, e.g. Submerge plays "Submerge".
            MyAnimator.Play(animName.ToString());
        }
    }
}
