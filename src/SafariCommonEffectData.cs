/*
 * Holds the inspector settings for one spawned particle effect: which shared effect to use, where
 * and when, and the values that override its particle system. Each Vector2 is a min/max pair, and
 * white colours leave the template's colour unchanged.
 */
using UnityEngine;
[System.Serializable]
public class SafariCommonEffectData : MonoBehaviour
{
    [System.Serializable]
    public struct SafariSceneryCommonEffectBurst
    {
        /// <summary>
        /// Minimum and maximum particle counts for a burst fired at the given time.
        /// </summary>
        public short minBurst;
        public short maxBurst;
        public float time;
    }

    public SafariCommonEffectType EffectType;
    public Transform SpawnTransform;
    public float StartDelay;
    public float Duration = 1f;
    public Vector2 StartLifeTime = Vector2.one;
    public Vector2 StartSpeed = Vector2.one;
    public Color MinStartColor = Color.white;
    public Color MaxStartColor = Color.white;
    public Vector2 StartSize = Vector2.one;
    public float RateOverTime;
    public SafariSceneryCommonEffectBurst[] Bursts;
    public float ShapeRadius;
    public bool AutoRandomSeed = false;
    public uint RandomSeed;
}
