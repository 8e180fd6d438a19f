/*
 * Drives a cloud barrier view. On Awake it grabs the Animator, caches the world camera and its
 * position, places the coming-soon text, and gives every cloud renderer one shared copy of the
 * cloud material. Each frame, once the camera has moved more than 0.001 units while CameraManager
 * reports it is on the spline, the text is realigned and the cached position is refreshed. Public
 * methods play the intro and dissipate animations, toggle the extra-clouds and coming-soon roots,
 * fade the text with LeanTween, and recolor the material copy. OnDestroy frees that copy and
 * cancels pending tweens.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CloudStopView : MonoBehaviour
{
	public GameObject ComingSoonRoot;
	public GameObject ExtraClouds;
	public Text ComingSoonText;
	public float ComingSoonTextFadeDuration;

	public SpriteRenderer[] CloudRenderers;
	public Material CloudStopMaterial;
	/// <summary>
	/// Per-instance clone of CloudStopMaterial, so SetCloudMaterialColors recolors only this view's
	/// clouds and not the shared asset; OnDestroy destroys it.
	/// </summary>
	private Material _cloudStopMaterial;

	private Camera _worldCamera;
	/// <summary>
	/// Camera position at the last realignment; Update compares the current position against it to
	/// skip work when the camera hasn't moved.
	/// </summary>
	private Vector3 _currentCameraPosition;

	private Animator _animator;

	// Animation names
	private const string ANIM_NAME_DISSIPATE = "Dissipate";
	private const string ANIM_NAME_INTRO = "Intro";

	// Cloud stop texture shader names
	private const string CLOUD_MATERIAL_BASE_COLOR = "_Color1";
	private const string CLOUD_MATERIAL_HIGHLIGHT_COLOR = "_Color2";

	public void Awake()
	{
		_animator = GetComponent<Animator>();

		InitializeCamera();
		// Runs after InitializeCamera because it needs _worldCamera; with no camera it does
		// nothing.
		AlignComingSoonTextWithCamera();

		InitializeClouds();
	}

	public void PlayIntro()
	{
		if(_animator != null)
		{
			_animator.Play(ANIM_NAME_INTRO);
		}
	}

	private void InitializeCamera()
	{
		if(_worldCamera == null)
		{
			// If this returns null, the view never realigns, since InitializeCamera is only called
			// from Awake.
			_worldCamera = CameraManager.GetCamera();

			if(_worldCamera != null)
			{
				_currentCameraPosition = _worldCamera.transform.position;
			}
		}
	}

	private void InitializeClouds()
	{
		if(CloudStopMaterial != null)
		{
			_cloudStopMaterial = Instantiate(CloudStopMaterial);

			if(_cloudStopMaterial != null)
			{
				if(CloudRenderers != null)
				{
					foreach(var cloudRenderer in CloudRenderers)
					{
						if(cloudRenderer != null)
						{
							// All renderers share the one clone, so a single SetColor call changes
							// every cloud.
							cloudRenderer.sharedMaterial = _cloudStopMaterial;
						}
					}
				}
			}
		}
	}

	public void Update()
	{
		if(_worldCamera != null)
		{
			float distanceMagnitude = (_worldCamera.transform.position - _currentCameraPosition).magnitude;

			// Movement of 0.001 units or less is ignored. The cached position updates only inside
			// the spline branch, so motion made off the spline still counts as a difference once
			// the camera is back on it.
			if(distanceMagnitude > 0.001f)
			{
				if(_worldCamera != null)
				{
					if(CameraManager.OnSpline)
					{
						AlignComingSoonTextWithCamera();

						_currentCameraPosition = _worldCamera.transform.position;
					}
				}
			}
		}
	}

	private void AlignComingSoonTextWithCamera()
	{
		if(_worldCamera != null)
		{
			// Inactive text is left where it is, and its position is not corrected until a later
			// camera move.
			if (ComingSoonText != null && ComingSoonText.gameObject.activeInHierarchy)
			{
				Vector3 camPos = _worldCamera.transform.position; 		//Point on camera
				Vector3 textPos = ComingSoonText.transform.position;	//Point on text
				Vector3 initTextDirectionVector = textPos - camPos;	 	//Line from text to cam point

				Vector3 camDirection = _worldCamera.transform.forward; 
				Vector3 textDirection = ComingSoonText.transform.forward;

				//Get the projection from OB onto AB, new_b = component of b in to a = |b|cos() * dir_a
				Vector3 textResult = Vector3.Dot(initTextDirectionVector, textDirection) * textDirection;
				Vector3 camResult = Vector3.Dot(camDirection, textDirection) * textDirection;

				// Scale is the distance along the camera's forward ray to the plane through the
				// text that faces textDirection. Example: a camera at the origin facing
				// (0.6,0,0.8) and text at (2,1,10) facing (0,0,1) give textResult length 10 and
				// camResult length 0.8. That makes scale 12.5 and newCamPos (7.5,0,10).
				float scale = textResult.magnitude / camResult.magnitude;

				Vector3 newCamPos = camPos + (camDirection * scale);
				// Only x is taken from the hit point and the text's own y and z stay, so in the
				// example the text moves to (7.5,1,10).
				Vector3 newTextPos = new Vector3(newCamPos.x, ComingSoonText.transform.position.y, ComingSoonText.transform.position.z);
				ComingSoonText.transform.position = newTextPos;
			}
		}
	}

	/// <summary>
	/// The param argument is ignored; this only shows the coming-soon root.
	/// </summary>
	public void ReachedEndOfContent(object param)
	{
		EnableComingSoon(true);
	}

	public void ShowExtraClouds(bool enable)
	{
		if(ExtraClouds != null)
		{
			ExtraClouds.SetActive(enable);
		}
	}

	public void EnableComingSoon(bool enable)
	{
		if(ComingSoonRoot != null)
		{
			ComingSoonRoot.SetActive(enable);
		}
	}

	public void ShowComingSoonText(bool show = true)
	{
		// Skips when the text's active state already matches show, so repeated calls don't restart
		// the fade.
		if(ComingSoonText != null && ComingSoonText.gameObject.activeInHierarchy != show)
		{
			if(show == true)
			{
				// Activated before fading in. When fading out, the text stays active until the
				// tween completes.
				ComingSoonText.gameObject.SetActive(true);
			}

			// Convert.ToSingle maps a bool to 1 or 0, so showing tweens alpha from 0 to 1 and
			// hiding tweens it from 1 to 0.
			float start = Convert.ToSingle(!show);
			float finish = Convert.ToSingle(show);

			// The tween is tied to this gameObject, which lets OnDestroy cancel it with
			// LeanTween.cancel.
			LeanTween.value(this.gameObject, start, finish, ComingSoonTextFadeDuration).
				setOnUpdate((float value)=>
				{
					if(ComingSoonText != null)
					{
						ComingSoonText.color = new Color(
							ComingSoonText.color.r,
							ComingSoonText.color.g,
							ComingSoonText.color.b, 
							value);
					}
				}
			).
				setOnComplete(()=>
				{
					if(ComingSoonText != null)
					{
						// Forces alpha to the end value whatever the last update value was, before
						// a hidden text is deactivated.
						ComingSoonText.color = new Color(
							ComingSoonText.color.r,
							ComingSoonText.color.g,
							ComingSoonText.color.b, 
							finish);
					}

					if(show == false)
					{
						if(ComingSoonText != null)
						{
							ComingSoonText.gameObject.SetActive(false);
						}
					}
				}
			);
		}
	}

	public void SetCloudMaterialColors(Color baseColor, Color highlightColor)
	{
		if(_cloudStopMaterial != null)
		{
			_cloudStopMaterial.SetColor(CLOUD_MATERIAL_BASE_COLOR, baseColor);
			_cloudStopMaterial.SetColor(CLOUD_MATERIAL_HIGHLIGHT_COLOR, highlightColor);
		}
	}

	public void DismissClouds()
	{
		if(_animator != null)
		{
			_animator.Play(ANIM_NAME_DISSIPATE);
		}
	}

	public void OnDestroy()
	{
		if(_cloudStopMaterial != null)
		{
			Destroy(_cloudStopMaterial);
			_cloudStopMaterial = null;
		}

		// Cancels any running fade so its callbacks don't run after the view is gone.
		LeanTween.cancel(this.gameObject);
	}
}
