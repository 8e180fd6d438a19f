/*
 * Flies a leaf from its start position to a mid point and then to a destination, playing the Intro
 * and Outro animator states and spawning an icon effect when it arrives. FlyLeaf starts the
 * flight, and when the first move finishes it calls PlayOutro with a 0.25 s delay. In debug mode,
 * locator transforms replace the positions and the flight runs on enable.
 */
using UnityEngine;

public class PostGameLeaf : MonoBehaviour 
{
	public float IntroDuration = 1f;
	public float OutroDuration = 0.5f;

	public AnimationCurve FlyXCurve;
	public AnimationCurve FlyYCurve;

	public bool DebugMode = false;
	public Transform DebugSourceLocator;
	public Transform DebugMidLocator;
	public Transform DebugDestLocator;

	/// <summary>
	/// Captured in Awake so that every FlyLeaf call restarts from the same place, even after a
	/// tween has moved the leaf.
	/// </summary>
	Vector3 _startPosition;

	const string INTRO_ANIM_NAME = "Intro";
	const string OUTRO_ANIM_NAME = "Outro";

	public void Awake()
	{
		if (DebugMode && DebugSourceLocator != null)
		{
			_startPosition = DebugSourceLocator.position;
		}
		else
		{
			_startPosition = transform.position;
		}
	}

	public void OnEnable()
	{
		if (DebugMode)
		{
			Log.Warning(this, "Debug play on enable is active for " + gameObject.name);
			FlyLeaf();
		}
	}

	/// <summary>
	/// The parameters default to Vector3.zero, so a call without arguments flies toward the world
	/// origin unless debug locators replace them.
	/// </summary>
	public void FlyLeaf(Vector3 midPosition = default(Vector3), Vector3 destPosition = default(Vector3))
	{
		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			animator.Play(INTRO_ANIM_NAME);
		}

		Vector3 startPosition = _startPosition; 
		
		if (DebugMode)
		{
			if (DebugMidLocator != null)
			{
				midPosition = DebugMidLocator.position;
			}

			if (DebugDestLocator != null)
			{
				destPosition = DebugDestLocator.position;
			}
		}
		
		transform.position = startPosition;

		LeanTween.move(gameObject, midPosition, IntroDuration).setEase(LeanTweenType.easeOutQuad).setOnComplete(()=> {
			PlayOutro(destPosition, 0.25f);
		});
	}

	public void PlayOutro(Vector3 destination, float moveDelay)
	{
		Animator animator = GetComponent<Animator>();
		if (animator != null)
		{
			animator.Play(OUTRO_ANIM_NAME);
		}
		
		LeanTween.move(gameObject, destination, OutroDuration).setDelay(moveDelay).setEase(LeanTweenType.easeOutQuad).setOnComplete(()=> {
			Vector3 adjustedDestination = destination;
			// The effect spawns 5 units lower in z than the leaf's destination.
			adjustedDestination.z -= 5.0f;
			ParticleManager.instance.CreateEffect(ParticleManager.instance.PostGameLeafIconEffect, adjustedDestination, default(Quaternion));
		});
	}

	public void OnDestroy()
	{
		// Cancels pending moves so their completion callbacks do not run after the leaf is gone.
		LeanTween.cancel(gameObject);
	}
}
