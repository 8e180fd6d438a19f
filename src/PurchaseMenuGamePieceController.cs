/*
 * Drives a game piece on the purchase menu. Delayed calls trigger the Spawn, Activate and Break
 * animator states, and other methods spawn an impact effect or show and hide a break effect. Each
 * delayed call is tied to this gameObject, so OnDestroy cancels any that are still pending.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseMenuGamePieceController : MonoBehaviour
{
	public EffectData ImpactEffectData;
	public Image GamePiece;
	public BlockBreakEffectController BreakEffect;

	Animator _animator;

	void Awake()
	{
		if (_animator == null)
		{
			_animator = gameObject.GetComponent<Animator>();
		}
	}

	void PlayGamePieceAnimation(string animationName)
	{
		if (_animator != null)
		{
			// Layer 0 at normalized time 0 restarts the state from its start, even if it is
			// already playing.
			_animator.Play(animationName, 0 , 0);
		}
		else
		{
			Log.Warning(this, "No animator attached to booster purchase game piece " + gameObject.name);
		}
	}

	public void SpawnGamePiece(float delay)
	{
		// The GamePiece check runs when the delay fires, not when the call is scheduled.
		LeanTween.delayedCall(gameObject, delay, ()=>
			{
				if (GamePiece != null)
				{
					PlayGamePieceAnimation("Spawn");		
				}
			});
	}

	public void ActivateGamePiece(float delay)
	{
		LeanTween.delayedCall(gameObject, delay, ()=>
			{
				if (GamePiece != null)
				{
					PlayGamePieceAnimation("Activate");
				}
			});
	}

	public float BreakGamePiece(float delay=0.0f)
	{
		float totalDuration = delay;

		LeanTween.delayedCall(gameObject, delay, ()=>
			{
				if (GamePiece != null)
				{
					PlayGamePieceAnimation("Break");
				}
			});

		// Returns only the given delay, not the length of the Break animation.
		return totalDuration;
	}

	public void CreateImpactEffect()
	{
		// No effect is created when no prefab name is set.
		if (!ImpactEffectData.EffectPrefabName.Equals(string.Empty))
		{
			EffectController effect = ParticleManager.instance.CreateEffect(ImpactEffectData, transform.position, default(Quaternion));
			if (effect != null)
			{
				// Parented so the effect moves, and is removed, together with the piece.
				effect.transform.SetParent(transform);
			}
		}
	}

	public void EnableBreakEffect()
	{
		if (BreakEffect != null)
		{
			BreakEffect.gameObject.SetActive(true);
			// The object is activated before PlayEffect is called.
			BreakEffect.PlayEffect ();
		}
	}

	public void DisableBreakEffect()
	{
		if (BreakEffect != null)
		{
			BreakEffect.gameObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
		LeanTween.cancel(gameObject);
	}
}
