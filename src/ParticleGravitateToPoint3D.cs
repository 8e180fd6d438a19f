/*
 * Each frame this pulls every live particle of a child particle system along a straight line from
 * this object toward destination. How far a particle has gone matches how much of its lifetime has
 * passed, optionally reshaped by a curve. Start sizes a reusable particle buffer, and Update
 * reads, moves and writes back the particles. Outside an initialized game the object destroys
 * itself.
 */
using UnityEngine;

public class ParticleGravitateToPoint3D : MonoBehaviour
{
	public Vector3 destination;
	public AnimationCurve InterpolateCurve;
	ParticleSystem _system;
	ParticleSystem.Particle[] _particles;

	public void setDestination(Vector3 newDestination)
	{
		destination = newDestination;
	}
	
	void Start()
	{
		InitializeIfNeeded();
	}

	public void Update ()
	{
		if (_system != null && _particles != null)
		{
			int particlesCount = _system.GetParticles(_particles);
			for (int i=0; i < particlesCount; i++) 
			{
				float startLifetime = _particles[i].startLifetime;
				float interpolateAmount = 0.0f;
				if (startLifetime != 0.0f)
				{
					// For example, a start lifetime of 2 with 0.5 remaining gives 0.75, three
					// quarters of the way. A zero lifetime stays at 0 so nothing is divided by
					// zero.
					interpolateAmount = 1.0f - (_particles[i].remainingLifetime / startLifetime);
				}

				if(InterpolateCurve != null)
				{
					interpolateAmount = InterpolateCurve.Evaluate(interpolateAmount);
				}
				
				// This replaces the simulated position, so the particle's own velocity has no
				// effect on where it appears.
				Vector3 newPosition = Vector3.Lerp (transform.position, destination, interpolateAmount);
				_particles[i].position = newPosition;
			}
			_system.SetParticles(_particles, particlesCount);
		}
	}
	
	void InitializeIfNeeded()
	{
        if (GameManager.Initialized)
        {
            if (_system == null)
            {
                _system = gameObject.GetComponentInChildren<ParticleSystem>();
            }

            if (_system != null)
            {
                // The buffer is only reallocated when it is smaller than maxParticles, so
                // GetParticles can return every live particle.
                if (_particles == null || _particles.Length < _system.main.maxParticles)
                {
                    _particles = new ParticleSystem.Particle[_system.main.maxParticles];
                }
            }
        }
        else
        {
            //These particles should only exist in game
            Destroy(gameObject);
        }
    }
	
}
