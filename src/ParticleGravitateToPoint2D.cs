using UnityEngine;

/// <summary>
/// The 2D twin of ParticleGravitateToPoint3D: places each particle on the line from this transform
/// to DestPoint by its age, in x and y only, so particles keep their depth in the canvas.
/// </summary>
public class ParticleGravitateToPoint2D : MonoBehaviour
{
    public Vector3 DestPoint;
    public AnimationCurve InterpolateCurve;
    ParticleSystem _system;
    ParticleSystem.Particle[] _particles;

    void Start()
    {
        _system = gameObject.GetComponentInChildren<ParticleSystem>();
        if (_system != null)
        {
            _particles = new ParticleSystem.Particle[_system.main.maxParticles];
        }
    }

    void Update()
    {
        if (_system != null && _particles != null)
        {
            int particlesCount = _system.GetParticles(_particles);
            for (int i = 0; i < particlesCount; i++)
            {
                float startLifetime = _particles[i].startLifetime;
                float interpolateAmount = 0.0f;
                if (startLifetime != 0.0f)
                {
                    interpolateAmount = 1.0f - (_particles[i].remainingLifetime / startLifetime);
                }

                if (InterpolateCurve != null)
                {
                    interpolateAmount = InterpolateCurve.Evaluate(interpolateAmount);
                }

                Vector2 flat = Vector2.Lerp(transform.position, DestPoint, interpolateAmount);
                _particles[i].position = new Vector3(flat.x, flat.y, _particles[i].position.z);
            }
            _system.SetParticles(_particles, particlesCount);
        }
    }
}
