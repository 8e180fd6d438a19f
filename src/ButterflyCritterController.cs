using System;
using UnityEngine;
using UnityEngine.UI;

public class ButterflyCritterController : AnimatedObjectController
{
    public override void PlayWanderAnimation()
    {
        // Set up the parameters needed for the LeanTween
        string animationMode = Enum.GetName(typeof(AnimatedObjectWanderMode), AnimationMode);
        float circleRadius = 0.5f; // Radius for the circular motion in the XY plane
        float hopStart = 0.0f;        // Starting point of the loop, as a fraction of a full circle
        float hopEnd = 1.0f;          // Ending point of the loop, as a fraction of a full circle
        // Captured once, so the circle stays centred on the spawn spot; the first update moves the
        // creature to startPosition plus (0.5, 0).
        Vector3 startPosition = this.transform.localPosition;
        Vector3 currentTestPosition = Vector3.zero;
        // The integer Range excludes its upper bound, so this is 0 or 1.
        int forwardOrBackward = UnityEngine.Random.Range(0, 2);
        if (forwardOrBackward == 1)
        {
            // Swapping the ends runs the circle clockwise.
            hopStart = 1f;
            hopEnd = 0f;
        }
        if (_animator != null && !string.IsNullOrEmpty(animationMode) && _animator.HasState(0, Animator.StringToHash(animationMode))){
            // Get a random normalized time between 0 and 1 to start the animation without looking like every critter is doing exactly the same thing
            float timeOffset = UnityEngine.Random.Range(0f, 1f);

            // Play the animation state from the given normalized time
            _animator.Play(animationMode, 0, timeOffset);
        }
        // The ends 0 and 1 map to the same point and angle, so each repeat restarts without a
        // visible jump.
        LeanTween.value(gameObject, hopStart, hopEnd, this.Interval).setRepeat(-1).setOnUpdate( // Loop the value indefinitely
            (float value) =>
            {
                // Calculate the current position on the circular path
                float x = circleRadius * Mathf.Cos(value * 2 * Mathf.PI);
                float y = circleRadius * Mathf.Sin(value * 2 * Mathf.PI);

                // Calculate the new position in local space
                this.transform.localPosition = startPosition + new Vector3(x, y, 0);
                // Adding a half turn when running backward flips the sprite so it still faces
                // along its path as the angle now decreases.
                Vector3 currentRotation = new Vector3(0f, 0f, value * 360f + 180f * forwardOrBackward);
                this.transform.localRotation = Quaternion.Euler(currentRotation);
            });
    }

}
