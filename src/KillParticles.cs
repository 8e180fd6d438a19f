/*
 * Destroys its own game object once the particle system on its first child is no longer alive.
 */
using UnityEngine;

public class KillParticles : MonoBehaviour {

	private ParticleSystem ps;

	public void Start() {
		ps = transform.GetChild(0).GetComponent<ParticleSystem>();
	}

	public void Update() {
		if(ps && !ps.IsAlive()) {
			Destroy(gameObject);
		}
	}

}
