/*
 * Effect for one game piece. It shows a sprite on a SpriteRenderer and/or a sprite mesh, plays
 * Animator states by name, and can report how much of a state remains. StopEffect first plays the
 * "End" state on layer 0 and then stops the particles. Awake caches the Animator, and the animator
 * methods do nothing when there isn't one.
 */
using UnityEngine;

public class GamePieceEffectController : EffectController
{
	public SpriteRenderer GamePieceSprite;

	public SpriteMeshTexture GamePieceMesh;

	public TrailRenderer TrailRenderer;

	private Animator _myAnimator;

	private const string END_ANIMATION = "End";

	public override void Awake()
	{
		_myAnimator = GetComponent<Animator>();
		base.Awake();
	}

	/// <summary>
	/// A null sprite is ignored, so the current sprite stays in place.
	/// </summary>
	public void SetGamePieceSprite(Sprite sprite)
	{
		if (sprite != null)
		{
			if (GamePieceSprite != null)
			{
				GamePieceSprite.sprite = sprite;
			}
			if (GamePieceMesh != null)
			{
				GamePieceMesh.SetSprite(sprite);
			}
		}
	}

	public override void StopEffect()
	{
		PlayEndAnimation();
		base.StopEffect();
	}

	public void PlayAnimation(int layer, string StateName)
	{
		if (_myAnimator != null)
		{
			// The state is checked by name hash on the given layer, but Play is called without
			// that layer.
			if (_myAnimator.HasState(layer, Animator.StringToHash(StateName)))
			{
				_myAnimator.Play(StateName);
			}
			else
			{
				Log.Warning(this, "Animation state " + StateName + " not found on " + _myAnimator.name);
			}
		}
	}

	private void PlayEndAnimation()
	{
		if (_myAnimator != null)
		{
			if (_myAnimator.HasState(0, Animator.StringToHash("End")))
			{
				_myAnimator.Play("End");
			}
			else
			{
				Log.Warning(this, "Animation state End not found on " + _myAnimator.name);
			}
		}
	}

	/// <summary>
	/// Cancels any LeanTween running on the sprite objects so none outlive this effect.
	/// </summary>
	private void OnDestroy()
	{
		if (GamePieceMesh != null)
		{
			LeanTween.cancel(GamePieceMesh.gameObject);
		}
		if (GamePieceSprite != null)
		{
			LeanTween.cancel(GamePieceSprite.gameObject);
		}
	}

	public void DestroyEffect(float delay)
	{
		Object.Destroy(base.gameObject, delay);
	}

	/// <summary>
	/// normalizedTime counts completed loops in its whole part, so the remaining time is (ceil −
	/// t)·length. For t = 2.25 and a 2 s clip that gives (3 − 2.25)·2 = 1.5 s. A whole-number t,
	/// another state or no Animator gives 0.
	/// </summary>
	public float getRemainingPlayBackTime(int layer, string stateName)
	{
		float result = 0f;
		if (_myAnimator != null)
		{
			AnimatorStateInfo currentAnimatorStateInfo = _myAnimator.GetCurrentAnimatorStateInfo(layer);
			if (currentAnimatorStateInfo.IsName(stateName))
			{
				result = (Mathf.Ceil(currentAnimatorStateInfo.normalizedTime) - currentAnimatorStateInfo.normalizedTime) * currentAnimatorStateInfo.length;
			}
		}
		return result;
	}
}
