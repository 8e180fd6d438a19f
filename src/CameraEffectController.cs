using UnityEngine;

/// <summary>
/// Shows on the world camera what CameraEffects asks for: the blur, the dim, and whether the world
/// is drawn at all.
/// </summary>
public class CameraEffectController : MonoBehaviour
{
	// The blur image effect on this camera, and the dim overlay; either may be left out.
	public Behaviour Blur;
	public GameObject Dim;

	private Camera _camera;

	private void Awake()
	{
		_camera = GetComponent<Camera>();
		CameraEffects.EffectChangedEvent.Register(applyEffects);
		applyEffects();
	}

	private void OnDestroy()
	{
		CameraEffects.EffectChangedEvent.UnRegister(applyEffects);
	}

	/// <summary>
	/// Drops the blur now, whatever is still asking for it; the next change applies the requests
	/// again.
	/// </summary>
	public void ForceBlurHide()
	{
		if (Blur != null)
		{
			Blur.enabled = false;
		}
	}

	private void applyEffects()
	{
		if (Blur != null)
		{
			Blur.enabled = CameraEffects.HasBlur;
		}
		if (Dim != null)
		{
			Dim.SetActive(CameraEffects.HasDim);
		}
		if (_camera != null)
		{
			_camera.enabled = CameraEffects.HasWorld;
		}
	}
}
