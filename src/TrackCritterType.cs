/*
 * Serializable track critter kinds across jungle, canyon and tundra.
 */
using System;


[Serializable]
public enum TrackCritterType
{
    JungleButterfly,
    JungleParrot,
    JungleParrotLarge,
    CanyonPreyBird,
    CanyonLizard,
    TundraHare
}
