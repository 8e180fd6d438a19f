/*
 * At Start, if MainCanvas is assigned, it renders through the UI camera at a plane distance of 4
 * units.
 */
using UnityEngine;

public class FTUEWorldSpace : MonoBehaviour
{
	public Canvas MainCanvas;
	public bool InSafariPark = false;

	// Use this for initialization
	void Start ()
	{
		if (MainCanvas != null)
		{
			MainCanvas.worldCamera = CameraManager.GetUICamera();
			MainCanvas.planeDistance = 4f;

		}
	}
}
