/*
 * Sets how long the up and down projectile particles live, based on the two distances, then plays
 * every child particle system. PlayLineEffect works out both times and calls PlayEffect, which
 * writes them as start lifetime into each assigned system before the base class starts playback.
 * The lifetimes are written only when both arrays are set.
 */
using UnityEngine;

public class LineEffectController : EffectController
{
	private float _upTime;

	private float _downTime;

	public ParticleSystem[] upProjectileSystems;

	public ParticleSystem[] downProjectileSystems;

	public void PlayLineEffect(float upDist, float downDist, float thickness)
	{
		_upTime = calculateTimeForDistance(upDist, thickness);
		_downTime = calculateTimeForDistance(downDist, thickness);
		PlayEffect();
	}

	public override void PlayEffect()
	{
		if (upProjectileSystems != null && downProjectileSystems != null)
		{
			ParticleSystem[] array = upProjectileSystems;
			foreach (ParticleSystem particleSystem in array)
			{
				if (particleSystem != null)
				{
					// MainModule writes through to its system, so setting startLifetime on this
					// local copy changes the particle system itself.
					ParticleSystem.MainModule main = particleSystem.main;
					main.startLifetime = new ParticleSystem.MinMaxCurve(_upTime);
				}
			}
			array = downProjectileSystems;
			foreach (ParticleSystem particleSystem2 in array)
			{
				if (particleSystem2 != null)
				{
					ParticleSystem.MainModule main2 = particleSystem2.main;
					main2.startLifetime = new ParticleSystem.MinMaxCurve(_downTime);
				}
			}
		}
		base.PlayEffect();
	}

	/// <summary>
	/// Distances under 10 give (dist − thickness)/40, and anything else gives 0.5 s. Dist 6 with
	/// thickness 2 gives 0.1 s. A thickness larger than the distance gives a negative value.
	/// </summary>
	private float calculateTimeForDistance(float dist, float thickness)
	{
		float num = 0.5f;
		float num2 = 40f;
		if (dist < 10f)
		{
			num = (dist - thickness) / num2;
		}
		return num;
	}
}
