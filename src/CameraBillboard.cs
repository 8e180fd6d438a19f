/*
 * Each frame, turns the object to match the camera's rotation, taking the camera from
 * CameraManager when none is assigned, or with RestrictY tilts it only toward the camera.
 */
using UnityEngine;

public class CameraBillboard : MonoBehaviour {
	public bool RestrictY;

	[SerializeField] Camera _camera;

	private void Start() {
		if (_camera == null) {
			_camera = CameraManager.GetCamera();
		}
	}

	public void SetCamera(Camera cam) {
		_camera = cam;
	}

	private void Update() {
		if ((_camera != null)) {
			Quaternion camRotation = _camera.transform.rotation;
			Quaternion rotation = transform.rotation;
			// Rotation is rewritten only when it differs from the camera's by more than one
			// degree.
			if (Quaternion.Angle(rotation, camRotation) > 1f) {
				if (RestrictY) {
					// Taking x from the object puts the direction to the camera in the Y-Z plane,
					// so the LookRotation only tilts about the X axis, with forward pointing away
					// from the camera.
					Vector3 cam = new Vector3(transform.position.x, _camera.transform.position.y, _camera.transform.position.z);
					Vector3 camN = Vector3.Normalize(cam - transform.position);
					camRotation = Quaternion.LookRotation(-camN, Vector3.up);
				}
				transform.rotation = camRotation;
			}
		}
	}
}
