/*
 * Renders a camera for one frame: after its render it clears the target texture, disables the
 * camera and raises PostRenderEvent.
 */
using UnityEngine;

public class CameraSingleFrame : MonoBehaviour {
  private Camera _camera;

  public LANVANIAEvent PostRenderEvent = new LANVANIAEvent();

  void Awake()
  {
    _camera = GetComponent<Camera>();
  }

  void OnPostRender()
  {
    if (_camera != null)
    {
      _camera.targetTexture = null;
      _camera.enabled = false;
      PostRenderEvent.Invoke();
    }
  }
}
