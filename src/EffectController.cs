/*
 * Base for effects. It plays or stops every ParticleSystem under the object, and subclasses call
 * these methods from their overrides. The child systems are gathered on first use and cached, so
 * systems added under the object afterwards are not included. It also exposes the persistent flag
 * and the duration, and can force the particles' sorting layer.
 */
using UnityEngine;

public class EffectController : MonoBehaviour
{
	protected ParticleSystem[] _particleSystems;

	[SerializeField]
	private bool Persistent;

	[SerializeField]
	protected float OveralDuration = 5f;

	public virtual void Awake()
	{
	}

	public virtual void PlayEffect()
	{
		SetEffectPlaying();
	}

	public virtual void StopEffect()
	{
		SetEffectPlaying(value: false);
	}

	public bool IsPersistent()
	{
		return Persistent;
	}

	public float GetOverallDuration()
	{
		return OveralDuration;
	}

	/// <summary>
	/// Entries that are null, such as destroyed systems, are skipped so the rest still play or
	/// stop.
	/// </summary>
	private void SetEffectPlaying(bool value = true)
	{
		if (_particleSystems == null)
		{
			_particleSystems = GetComponentsInChildren<ParticleSystem>();
		}
		if (_particleSystems == null)
		{
			return;
		}
		foreach (ParticleSystem particleSystem in _particleSystems)
		{
			if (particleSystem != null)
			{
				if (value)
				{
					particleSystem.Play();
				}
				else
				{
					particleSystem.Stop();
				}
			}
		}
	}

	/// <summary>
	/// Every renderer gets the layer name. The order is written only when setOrder is true, so
	/// otherwise each renderer keeps its current order.
	/// </summary>
	public void ForceSorting(string layer, bool setOrder, int order = 0)
	{
		if (_particleSystems == null)
		{
			_particleSystems = GetComponentsInChildren<ParticleSystem>();
		}
		if (_particleSystems == null)
		{
			return;
		}
		foreach (ParticleSystem particleSystem in _particleSystems)
		{
			ParticleSystemRenderer component = particleSystem.GetComponent<ParticleSystemRenderer>();
			if (!(component != null))
			{
				continue;
			}
			component.sortingLayerName = layer;
			if (setOrder)
			{
				component.sortingOrder = order;
			}
		}
	}
}
