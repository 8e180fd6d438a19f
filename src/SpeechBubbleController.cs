/*
 * Shrinks the assigned panel to 60% scale on start when the camera is parked and zoomed.
 */
using UnityEngine;

public class SpeechBubbleController : MonoBehaviour {

	public Transform ScalePanel;
	
	void Start() {

		if (ScalePanel != null && CameraManager.IsParked && CameraManager.IsZoomed()) {
			ScalePanel.localScale = Vector3.one*0.6f;
		}
	}
}
