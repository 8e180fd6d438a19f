using UnityEngine;

/// <summary>
/// Critter visibility toggle.
/// Place this on a critter game object so that we are only processing the 
/// animation logic for the critter when it is currently visible in the camera frustrom.
/// This helps us increase the scene's frame rate.
/// </summary>
public class CritterVisibilityToggle : MonoBehaviour 
{
	/// <summary>
	/// Unity sends the visibility callbacks only when a Renderer sits on this same GameObject. In
	/// the editor the Scene view camera also counts as seeing it.
	/// </summary>
	public InteractiveCritterController CritterController;				// Critter controller we want to enable/disable

	/// <summary>
	/// Update critter controller state if it is visible in camera frustrom or not
	/// </summary>
	private void OnBecameVisible() 
	{ 
		// Since our critters all have their own updates, we want to minimize how much processing they have to do.
		// So we're going to toggle thier updates on and off so they don't run when they're not visible. 
		if(CritterController != null) { CritterController.enabled = true; }
    }
	
	/// <summary>
	/// Update critter controller state if it is visible in camerafrustrom
	/// </summary>
    private void OnBecameInvisible() 
	{ 
		// Since our critters all have their own updates, we want to minimize how much processing they have to do.
		// So we're going to toggle thier updates on and off so they don't run when they're not visible. 
		if(CritterController != null) { CritterController.enabled = false; }
	}
}
