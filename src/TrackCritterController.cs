/*
 * Spawns a critter at each listed locator whenever this component is enabled, skipping null
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrackCritterController : MonoBehaviour
{
	[SerializeField]
	public List<TrackCritterLocator> AnimatedObjectLocators = new List<TrackCritterLocator>();

	public TrackCritterController()
	{
	}

	private void OnEnable()
	{
		// Runs on every enable, so disabling and re-enabling the object requests another set of
		// critters.
		this.SpawnAll();
	}

	public void SpawnAll()
	{
		if (this.AnimatedObjectLocators != null)
		{
			List<TrackCritterLocator>.Enumerator enumerator = this.AnimatedObjectLocators.GetEnumerator();
			{
				while (enumerator.MoveNext())
				{
					TrackCritterLocator current = enumerator.Current;
					if (current != null)
					{
						current.SpawnAnimatedObject();
					}
				}
			}
		}
	}
}
