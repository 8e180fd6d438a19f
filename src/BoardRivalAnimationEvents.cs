/*
 * Runs the rival's sleeping-Z and charge particle effects. BoardRival.MyState changes reach it
 * through rivalStateChanged, and its other public On* methods stop or start the same effects. The
 * Z effect is created once in Awake and parented here. StartZsEffect lights _zCount emitters and
 * repeats on a LeanTween timer bound to the effect object, and StopZsEffect cancels that timer.
 * The charge effect is created in OnReadyStart and destroyed 0.5 s after it is stopped.
 */
using UnityEngine;

public class BoardRivalAnimationEvents : MonoBehaviour
{
	private EffectController _chargeEffect;
	private EffectController _zsEffect;
	private int _zCount;
	private bool _zEffectPlaying;

	public void Awake()
	{
		if (ParticleManager.instance != null)
		{
			_zsEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.RivalZsEffect, transform.position, default(Quaternion));
			if (_zsEffect != null)
			{
				_zsEffect.transform.SetParent(transform);
			}
		}
	}

	/// <summary>
	/// The new count takes effect at once only while Zs are already playing and the count is
	/// positive; otherwise it is kept for the next StartZsEffect.
	/// </summary>
	public void SetZCount(int count)
	{
		_zCount = count;
		if ((_zsEffect != null) && (count > 0) && _zEffectPlaying)
		{
			StopZsEffect();
			StartZsEffect();
		}
	}
	
	public void rivalStateChanged(BoardRival.RivalState state)
	{
		if (state == BoardRival.RivalState.SLEEPING)
		{
			StopChargeEffect();
		}
		else if (state == BoardRival.RivalState.MOVING)
		{
			StopChargeEffect();
			StopZsEffect();
		}
		else if (state == BoardRival.RivalState.READY_TO_MOVE)
		{
			StopZsEffect();
		}
	}

	public void OnReadyStart()
	{
		if (BoardUtil.BoardModel != null && ParticleManager.instance != null)
		{
			_chargeEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.RivalChargeEffect, transform.position, default(Quaternion));
			SoundManager.PlaySFX("hare_ready");
		}
	}

	public void OnVictoryStart()
	{
		StopChargeEffect();
		StopZsEffect();
	}

	public void OnDefeatStart()
	{
		StopChargeEffect();
		StopZsEffect();
	}

	public void OnMove()
	{
		StopChargeEffect();
	}

	public void OnSleep()
	{
		StartZsEffect();
	}

	public void OnWake()
	{
		StopZsEffect();
	}

	public void OnFreeze()
	{
		StopChargeEffect();
		StopZsEffect();
	}

	public void StartZsEffect()
	{
		_zEffectPlaying = true;
		float singleEffectDuration = 1.5f;
		float singleEffectStagger = 0.2f;
		float pauseDuration = GameConfig.instance.Board.RivalZsPauseDuration;
		// The repeat period covers one emission, the stagger and a pause. For example, with
		// _zCount 3 and a pause P, it is 1.5 + 0.2 × 2 + P = 1.9 + P seconds.
		float totalEffectDuration = singleEffectDuration + (singleEffectStagger * (_zCount - 1)) + pauseDuration;

		EmitZs(_zCount);

		if (_zsEffect != null)
		{
			// setRepeat(-1) keeps emitting until StopZsEffect or OnDestroy cancels tweens on the
			// effect object.
			LeanTween.delayedCall(_zsEffect.gameObject, totalEffectDuration, ()=>{
				EmitZs(_zCount);
			}).setRepeat(-1);
		}
	}

	private void EmitZs(int count)
	{
		if (_zsEffect != null)
		{
			// Inactive children are included because earlier calls deactivate emitters.
			ParticleSystem[] zs = _zsEffect.GetComponentsInChildren<ParticleSystem>(true);
			if (zs != null)
			{
				// Fewer emitters than the count only logs a warning and leaves the current
				// emitters as they are.
				if (count <= zs.Length)
				{
					for (int i = 0; i < zs.Length; ++i)
					{
						zs[i].Stop();
						zs[i].gameObject.SetActive(false);
					}
					for (int i = count - 1; i >=0; --i)
					{
						float flip = 0.0f;
						// A negative x scale on the parent mirrors the rival, so the Z sprites are
						// flipped in U to match.
						if (transform.parent.localScale.x < 0.0f)
						{
							flip = 1.0f;
						}
						var tsa = zs[i].textureSheetAnimation;
						tsa.flipU = flip;	
						zs[i].gameObject.SetActive(true);
						zs[i].Play();		
					}
				}
				else
				{
					Log.Warning(this, "Not enough sleepy Z emitters for total Z count " + count + " on " + _zsEffect.gameObject.name);
				}
			}
		}
	}

	private void StopChargeEffect()
	{
		if (_chargeEffect != null)
		{
			_chargeEffect.StopEffect();
			// Destruction and stopping the ready sound happen 0.5 s after StopEffect is called;
			// the null check skips this if the effect is already gone.
			LeanTween.delayedCall(gameObject, 0.5f, ()=>{
				if (_chargeEffect != null)
				{
					GameObject.Destroy(_chargeEffect.gameObject);
					SoundManager.StopSFX("hare_ready");
				}
			});
		}
	}
	
	private void StopZsEffect()
	{
		_zEffectPlaying = false;
		if (_zsEffect != null)
		{
			// Without the includeInactive flag, this finds only active emitters, which are the
			// ones EmitZs turned on.
			ParticleSystem[] zs = _zsEffect.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem z in zs)
			{
				z.Stop();
				z.gameObject.SetActive(false);
			}
			LeanTween.cancel(_zsEffect.gameObject);
		}
	}

	public void OnDestroy()
	{
		if (_zsEffect)
		{
			// Repeating tweens on the Z effect are cancelled before it is destroyed.
			LeanTween.cancel(_zsEffect.gameObject);
			GameObject.Destroy(_zsEffect.gameObject);
		}
		if (_chargeEffect != null)
		{
			GameObject.Destroy(_chargeEffect.gameObject);
			SoundManager.StopSFX("hare_ready");
		}
		LeanTween.cancel(gameObject);
	}

}
