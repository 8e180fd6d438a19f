/*
 * Marker property attribute with no data of its own.
 */
using UnityEngine;

public class HideInSubClassAttribute : PropertyAttribute
{
    public HideInSubClassAttribute() { }


}
