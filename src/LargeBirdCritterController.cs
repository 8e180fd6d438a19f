/*
 * Flies the bird around an ellipse centred on its position when the wander starts, one lap per
 * Interval, repeating forever. A random pick sets the lap direction and roll side. A lap counter,
 * bumped on each repeat, steps the height through four laps: level, change height, level at the
 * other height, change back.
 */
using System;
using UnityEngine;

/// <summary>
/// Controller for big dangerous birds. Unlike normal critters they wander in 3d space.
/// </summary>
public class LargeBirdCritterController : AnimatedObjectController
{
    /// <summary>
    /// Sends every animation request into the 3D wander loop.
    /// </summary>
    public override void PlayAnimation()
    {
        PlayWanderAnimation();
    }

    public override void PlayWanderAnimation()
    {
        string mode = Enum.GetName(typeof(AnimatedObjectWanderMode), AnimationMode);
        if (_animator != null && !string.IsNullOrEmpty(mode) && _animator.HasState(0, Animator.StringToHash(mode)))
        {
            _animator.Play(mode, 0);
        }

        float radiusA = 8.0F;
        float radiusB = 5.0F;
        float height = 3.0F;

        float start = 0.0F;
        float end = 1.0F;
        float sideRoll = 30.0F;

        Vector3 startPosition = transform.localPosition;

        // With ints Range(0, 2) returns 0 or 1; path 1 runs value from 1 to 0, which reverses the
        // lap, negates the roll and adds 180 degrees of yaw.
        int path = UnityEngine.Random.Range(0, 2);
        if (path == 1)
        {
            start = 1.0F;
            end = 0.0F;
            sideRoll = -sideRoll;
        }

        int counter = 0;

        LeanTween.value(gameObject, start, end, Interval)
            .setRepeat(-1)
            .setOnUpdate((float value) =>
            {
                // Example: RangeMultiplier 1 and value 0.25 give x 0 and z 5, the end of the short
                // axis.
                float x = radiusA * RangeMultiplier * Mathf.Cos(value * Mathf.PI * 2.0F);
                float z = radiusB * RangeMultiplier * Mathf.Sin(value * Mathf.PI * 2.0F);
                float y = 0.0F;

                // Because value runs backwards on path 1, the same Lerps descend in lap 1 and
                // climb in lap 3, so the height still joins up between laps.
                int quarter = counter % 4;
                if (quarter == 0)
                {
                    if (path == 0)
                    {
                        y = 0.0F;
                    }
                    else
                    {
                        y = height;
                    }

                    // Resetting here keeps the counter small; the onComplete increment then moves
                    // it to lap 1.
                    counter = 0;
                }
                else if (quarter == 1)
                {
                    y = Mathf.Lerp(0.0F, height, value);
                }
                else if (quarter == 3)
                {
                    y = Mathf.Lerp(height, 0.0F, value);
                }
                else
                {
                    if (path == 0)
                    {
                        y = height;
                    }
                    else
                    {
                        y = 0.0F;
                    }
                }

                transform.localPosition = startPosition + new Vector3(x, y, z);

                Vector3 eulerAngles = new Vector3(0.0F, -value * 360.0F + 180 * path, sideRoll);
                transform.localRotation = Quaternion.Euler(eulerAngles);
            })
            .setOnCompleteOnRepeat(true)
            .setOnComplete(() => { counter++; });
    }
}
