/*
 * Sends a pooled particle effect back to ParticleManager's pool once a timer expires. Init, or the
 * pool's OnSpawned callback, arms the timer. Despawn, destroy or an explicit DespawnEffect cancels
 * it, and _spawned stops a second despawn.
 */
using UnityEngine;

public class EffectPoolObject : MonoBehaviour
{
	protected bool _spawned;
	
	private float _spawnDuration;
	
	/// <summary>
	/// This reuses the duration from the last Init call.
	/// </summary>
	void OnSpawned()
	{
		_spawned = true;
		StartDespawnTimer();
	}
	
	public void Init(float duration)
	{
		_spawned = true;
		_spawnDuration = duration;
		StartDespawnTimer();
	}
	
	void StartDespawnTimer()
	{
		Util.Invoke(this, DespawnEffect, _spawnDuration);
	}
	
	void OnDespawned()
	{
		_spawned = false;
		Util.CancelInvoke(this, DespawnEffect);
	}
	
	void OnDestroy()
	{
		_spawned = false;
		Util.CancelInvoke(this, DespawnEffect);
	}
	
	public virtual void DespawnEffect()
	{
		if(_spawned)
		{
			_spawned = false;
			
			// cancel previous timer
			Util.CancelInvoke(this, DespawnEffect);
			
			if(ParticleManager.instance != null)
			{
				ParticleManager.instance.ParticlesPool.Despawn(gameObject, ParticleManager.instance.gameObject.transform);
			}
		}
	}
}
