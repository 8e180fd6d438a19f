using UnityEngine;


    /// <summary>
    /// Enables the assigned camera in LateUpdate only when Camera.allCameras holds no other camera.
    /// </summary>
    public class VoidCamera : MonoBehaviour
    {
        public Camera _camera;

        private void LateUpdate()
        {
            if (_camera != null)
            {
                int own = _camera.isActiveAndEnabled ? 1 : 0;
                _camera.enabled = (own == Camera.allCameras.Length);
            }
        }
    }
