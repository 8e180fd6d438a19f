using UnityEngine;


    /// <summary>
    /// Enables the assigned camera in LateUpdate only when Camera.allCameras is empty.
    /// </summary>
    public class VoidCamera : MonoBehaviour
    {
        public Camera _camera;

        private void LateUpdate()
        {
            if (_camera != null)
            {
                _camera.enabled = (0 == Camera.allCameras.Length);
            }
        }
    }
