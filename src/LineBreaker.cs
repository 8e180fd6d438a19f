/*
 * Plays a one-shot line effect tinted by a block color, then destroys its own GameObject. A caller
 * invokes one of the SetUpVars overloads. That overload resets each child to its starting scale,
 * picks the tint from LineColors, rotates the whole object about Z and calls PlayBreakerEffect.
 * PlayBreakerEffect schedules every grow, fade, star and self-destroy step as an independent
 * LeanTween delayed call keyed to this GameObject, so the timing comes entirely from the public
 * delay fields. OnDestroy cancels whatever is still pending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LineBreaker : MonoBehaviour
{
	public GameObject       ColoredLine;
	public GameObject       LineBackground;
	public GameObject       Explosion;
	public GameObject       Sparkle;
	public ParticleSystem   StarsPS;
	/// <summary>
	/// Indexed by the integer value of the block color; an index outside the list gives black.
	/// </summary>
	public List<Color>      LineColors = new List<Color>();

	// Effect Variables
	public float StarDelay;
	/// <summary>
	/// Each Delay field counts seconds from the PlayBreakerEffect call, not from the previous step.
	/// Time fields are tween durations and Scale fields are target scales.
	/// </summary>
	public float StarScale;
	public float StarStopDelay;
	public float SparkleRotSpeed;
	public float SparkleDelay;
	public float SparkleScale;
	public float SparkleTime;
	public float SparkleFadeOutDelay;
	public float SparkleFadeOutTime;
	public float ExplosionDelay;
	public float ExplosionScale;
	public float ExplosionTime;
	public float ExplosionFadeOutDelay;
	public float ExplosionFadeOutTime;
	public float LineBackgroundDelay;
	public float LineBackgroundScale;
	public float LineBackgroundTime;
	public float LineBackgroundFadeDelay;
	public float LineBackgroundFadeOutTime;
	public float ColoredLineDelay;
	public float ColoredLineScale;
	public float ColoredLineTime;
	public float ColoredLineFadeDelay;
	public float ColoredLineFadeOutTime;
	/// <summary>
	/// Seconds after PlayBreakerEffect at which the object destroys itself; any tween still pending
	/// then is cancelled in OnDestroy.
	/// </summary>
	public float KillMeAfterSeconds;

	// Use this for initialization
	private void Start()
	{
		
	}

	/// <summary>
	/// Same as the BlockColors overload except that the tint comes from bm.Color. For example, a
	/// color that casts to 2 with five entries in LineColors picks LineColors[2].
	/// </summary>
	public void SetUpVars( BlockModel bm, float zRot)
	{
		// Set the object's scale to zero for smooth startup
		Sparkle.transform.localScale = new Vector3( 0.0f, 0.0f, 0.0f );
		// Both line sprites start with zero height but keep their widths of 1.8 and 1.3, so the
		// later scale tweens stretch them only along Y.
		LineBackground.transform.localScale = new Vector3( 1.8f, 0.0f, 1.0f );
		Explosion.transform.localScale = new Vector3( 0.0f, 0.0f, 0.0f );
		ColoredLine.transform.localScale = new Vector3( 1.3f, 0.0f, 1.0f );
		StarsPS.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
		// The stars stay stopped until ScaleStars runs after StarDelay.
		StarsPS.Stop();

		Color col = Color.black;
		int index = (int) bm.Color;
		if ( index >= 0 && index < LineColors.Count )
		{
			col = LineColors[index];
		}
		ColoredLine.GetComponent<SpriteRenderer>().color = col;
		Explosion.GetComponent<SpriteRenderer>().color = col;
		
		// One rotation about Z turns every child sprite and the star particles together by zRot
		// degrees.
		gameObject.transform.rotation = Quaternion.Euler( 0.0f, 0.0f, zRot );
		
		PlayBreakerEffect();
	}
	
	/// <summary>
	/// Same setup, driven directly by a color value for callers that have no BlockModel.
	/// </summary>
	public void SetUpVars( BlockColors color, float zRot )
	{
		// Set the object's scale to zero for smooth startup
		Sparkle.transform.localScale = new Vector3( 0.0f, 0.0f, 0.0f );
		LineBackground.transform.localScale = new Vector3( 1.8f, 0.0f, 1.0f );
		Explosion.transform.localScale = new Vector3( 0.0f, 0.0f, 0.0f );
		ColoredLine.transform.localScale = new Vector3( 1.3f, 0.0f, 1.0f );
		StarsPS.transform.localScale = new Vector3( 1.0f, 1.0f, 1.0f );
		StarsPS.Stop();

		Color col = Color.black;
		int index = (int) color;
		if ( index >= 0 && index < LineColors.Count )
		{
			col = LineColors[index];
		}
		ColoredLine.GetComponent<SpriteRenderer>().color = col;
		Explosion.GetComponent<SpriteRenderer>().color = col;
		
		gameObject.transform.rotation = Quaternion.Euler( 0.0f, 0.0f, zRot );
		
		PlayBreakerEffect();
	}

	private void KillMe()
	{
		// Skips the destroy if Unity has already destroyed the component or its object.
		if ( this != null && gameObject != null )
		{
			Destroy( gameObject );
		}
	}

	///
	/// Animation Functions
	/// 
	private void StopStars()
	{
		StarsPS.Stop();
	}

	private void ScaleStars()
	{
		StarsPS.Play();
		// The stars stretch only along Y to StarScale, over the same duration as the colored
		// line's growth.
		LeanTween.scale( StarsPS.gameObject, new Vector3( 1, StarScale, 1 ), ColoredLineTime ).setEase( LeanTweenType.linear );
	}
        
	private void ShootOutColoredLine()
	{
		LeanTween.scale( ColoredLine, new Vector3( 1.3f, ColoredLineScale, 1.0f ), ColoredLineTime ).setEase( LeanTweenType.easeOutCubic );
	}
        
	private void FadeOutColoredLine()
	{
		LeanTween.alpha( ColoredLine, 0.0f, LineBackgroundFadeOutTime );
	}
        
	private void ShootOutLineBackground()
	{
		LeanTween.scale( LineBackground, new Vector3( 1.8f, LineBackgroundScale, 1.0f ), LineBackgroundTime ).setEase( LeanTweenType.easeOutCubic );
	}
        
	private void FadeOutLineBackground()
	{
		LeanTween.alpha( LineBackground, 0.0f, LineBackgroundFadeOutTime );
	}

	private void ExpandExplosion()
	{
		LeanTween.scale( Explosion, new Vector3( ExplosionScale, ExplosionScale, ExplosionScale ), ExplosionTime ).setEase( LeanTweenType.linear );
	}

	private void FadeOutExplosion()
	{
		LeanTween.alpha( Explosion, 0.0f, ExplosionFadeOutTime );
	}

	private void ExpandSparkle()
	{
		// LeanTween.rotate tweens to a target angle, so SparkleRotSpeed is the final Z rotation in
		// degrees, reached over a fixed 2 seconds.
		LeanTween.rotate( Sparkle, new Vector3( 0f, 0f, SparkleRotSpeed ), 2f ).setEase( LeanTweenType.easeOutExpo );
		LeanTween.scale( Sparkle, new Vector3( SparkleScale, SparkleScale, SparkleScale ), SparkleTime ).setEase( LeanTweenType.easeOutExpo );
	}

	private void FadeOutSparkle()
	{
		// The sparkle leaves by shrinking to zero instead of fading its alpha like the other
		// sprites.
		LeanTween.scale( Sparkle, new Vector3( 0, 0, 0 ), SparkleFadeOutTime ).setEase( LeanTweenType.easeOutExpo );           
	}

	private void PlayBreakerEffect()
	{
		// Every call is scheduled at once and keyed to gameObject, so the cancel in OnDestroy
		// removes any that have not fired yet.
		LeanTween.delayedCall( gameObject, SparkleDelay, ExpandSparkle );
		LeanTween.delayedCall( gameObject, SparkleFadeOutDelay, FadeOutSparkle );
		LeanTween.delayedCall( gameObject, ExplosionDelay, ExpandExplosion );
		LeanTween.delayedCall( gameObject, ExplosionFadeOutDelay, FadeOutExplosion );
		LeanTween.delayedCall( gameObject, LineBackgroundDelay, ShootOutLineBackground );
		LeanTween.delayedCall( gameObject, LineBackgroundFadeDelay, FadeOutLineBackground );
		LeanTween.delayedCall( gameObject, ColoredLineDelay, ShootOutColoredLine );
		LeanTween.delayedCall( gameObject, ColoredLineFadeDelay, FadeOutColoredLine );
		LeanTween.delayedCall( gameObject, StarDelay, ScaleStars );
		LeanTween.delayedCall( gameObject, StarStopDelay, StopStars );
		LeanTween.delayedCall( gameObject, KillMeAfterSeconds, KillMe );
	}

	private void OnDestroy()
	{
		// Stops pending tweens and delayed calls from touching this object after it is destroyed,
		// whether by KillMe or by any other Destroy.
		LeanTween.cancel( gameObject );
	}
}
