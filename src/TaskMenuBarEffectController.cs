/*
 * Points plane 0 of the dots particle system's collision module at a given transform, doing
 * nothing if no plane slot exists.
 */
using UnityEngine;

public class TaskMenuBarEffectController : EffectController
{
    public ParticleSystem DotsEffect;

    public void AssignDotsEffectCollider(Transform collider)
    {
        if (DotsEffect != null)
        {
            var collision = DotsEffect.collision;
            if (collision.maxPlaneCount > 0)
            {
                collision.SetPlane(0, collider);
            }
        }
    }
}
