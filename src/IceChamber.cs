/*
 * Shows a frozen chamber in stages. SetMovesLeft turns the number of frozen moves left into an
 * index into Phases, then setSprite fades that phase in, fades the one before it out, and toggles
 * the matching PhasesEffect objects. When the index reaches the end, the chamber destroys itself
 * half a second later.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Manager class for the ice chamber visual
/// </summary>
public class IceChamber : MonoBehaviour
{
    public List<GameObject> Phases;
    public List<GameObject> PhasesEffect;

    private int _index;

    private SpriteRenderer _sr;

    void Awake()
    {
        _sr = GetComponent<SpriteRenderer>();
    }

    public void SetMovesLeft(int numFrozenMovesLeft)
    {
        if (Phases.Count > 0)
        {
            // With four phases, three moves left gives index 1, which fades in phase 1 and fades
            // out phase 0; zero or fewer left gives index 4, which destroys the chamber and only
            // fades out phase 3.
            _index = Mathf.Clamp(Phases.Count - numFrozenMovesLeft, 0, Phases.Count);

            if ( _index >= Phases.Count )
            {
                Destroy( gameObject, 0.5f );
            }

            setSprite();
        }
    }

    private void setSprite()
    {
        // Without a SpriteRenderer on this object nothing changes, even though the phases are
        // separate objects.
        if( _sr != null && Phases != null )
        {       
            if (_index >= 0 && _index < Phases.Count)
            {
                Phases[_index].SetActive(true);
                LeanTween.alpha(Phases[_index], 1, 0.4f);
                if (_index < PhasesEffect.Count && PhasesEffect[_index] != null)
                {
                    PhasesEffect[_index].SetActive(true);
                }
                
            }

            if ((_index - 1) >= 0 && (_index - 1) < Phases.Count)
            {
                LeanTween.alpha(Phases[_index-1], 0, 0.4f);

                if ((_index - 1) >= 0 && (_index - 1) < PhasesEffect.Count && PhasesEffect[_index - 1] != null)
                {
                    PhasesEffect[_index - 1].SetActive(false);
                }
            }
        }
    }

    private void OnDestroy()
    {
        LeanTween.cancel( this.gameObject );
    }
}
