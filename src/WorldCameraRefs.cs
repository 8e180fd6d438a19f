using UnityEngine;

/// <summary>
/// The parts of the Prefabs/WorldCamera rig that CameraManager drives.
/// </summary>
public class WorldCameraRefs : MonoBehaviour
{
	// The object moved along the map; it holds the world camera.
	public GameObject WorldCameraObject;
	public Camera WorldCamera;
	public Camera UICamera;
}
