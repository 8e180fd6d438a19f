/*
 * Extends EffectController with two adjustments over inspector-assigned lists: tinting particle
 * renderer materials and setting a per-axis start size. Null lists and null entries are skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColorPieSliceEffectController : EffectController 
{
    public List<ParticleSystemRenderer> emitters;
    public List<ParticleSystem> systems;

    public void TintColor(Color newColor)
	{
	    if( emitters != null )
        {
            foreach( ParticleSystemRenderer emitter in emitters )
            {
                if( emitter != null )
                {
                    // In Unity, renderer.material returns this renderer's own material instance,
                    // so the tint does not change the shared material.
                    emitter.material.color = newColor;
                }
            }
        }
	}

    public void SetStartSize( float x, float y, float z )
    {
        if( systems != null )
        {
            foreach( ParticleSystem system in systems )
            {
                if( system != null )
                {
                    var main = system.main;
                    // Turning on startSize3D makes the X, Y and Z sizes apply separately, and only
                    // to particles emitted afterwards.
                    main.startSize3D = true;
                    main.startSizeX = x;
                    main.startSizeY = y;
                    main.startSizeZ = z;
                }
            }
        }
    }
}
