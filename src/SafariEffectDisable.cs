/*
 * Stops every listed particle system, together with its children, as soon as this object starts.
 */
using System.Collections.Generic;
using UnityEngine;

public class SafariEffectDisable : MonoBehaviour
{
    public List<ParticleSystem> ParticlesSystems;

    private void Start()
    {
        if(ParticlesSystems != null)
        {
            foreach (var ps in ParticlesSystems)
            {
                if(ps != null)
                {
                    ps.Stop(true);
                }
            }
        }
    }
}
