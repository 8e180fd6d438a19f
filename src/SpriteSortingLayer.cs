/*
 * On Start, copies SortingLayer into the assigned renderer's sortingOrder, and does nothing if no
 * renderer is assigned.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class SpriteSortingLayer : MonoBehaviour
{
    public Renderer ThisRenderer;
	public int SortingLayer;
	
	void Start () 
	{
        if (ThisRenderer != null) {
		    ThisRenderer.sortingOrder = SortingLayer;
        }
	}
}
