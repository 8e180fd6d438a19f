/*
 * Slides a "coming soon" text along the world x axis so it stays ahead of the world camera, and
 * fades it in or out. Update realigns only when the camera has moved more than 0.001 units and
 * CameraManager reports it on its spline. ShowText tweens alpha between 0 and 1 over FadeDuration
 * and deactivates the text when a fade-out ends. _fadingOut lets a show request cut a fade-out
 * short.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ComingSoonView : MonoBehaviour
{
	public Text Text;
	public float FadeDuration;
	
	private Camera _worldCamera;
	
	private Vector3 _currentCameraPosition;

	private bool _fadingOut;

	public void Start()
	{
		InitializeCamera();
		AlignTextWithCamera();
	}
	
	private void InitializeCamera()
	{
		if(_worldCamera == null)
		{
			_worldCamera = CameraManager.GetCamera();
			if (_worldCamera != null)
			{
				_currentCameraPosition = _worldCamera.transform.position;
			}
		}
	}

	public void Update()
	{
		if(_worldCamera != null)
		{
			float delta = (_worldCamera.transform.position - _currentCameraPosition).magnitude;
			if(delta > 0.001f)
			{
				if (_worldCamera != null && CameraManager.OnSpline)
				{
					this.AlignTextWithCamera();
					_currentCameraPosition = _worldCamera.transform.position;
				}
			}
		}
	}

	private void AlignTextWithCamera()
	{
		if (_worldCamera != null && Text != null && Text.gameObject.activeInHierarchy)
		{
			Vector3 worldCameraPos = _worldCamera.transform.position;
			Vector3 textPos = Text.transform.position;

			Vector3 relativePos = textPos - worldCameraPos;
			Vector3 worldCameraForward = _worldCamera.transform.forward;

			Vector3 textForward = Text.transform.forward;

			// proj is the camera-to-text offset along the text's forward, relativeProj what one
			// unit of camera forward covers on that axis, so their ratio is the distance along
			// camera forward to the text's plane. Text 10 units deep with a dot of 0.5 gives 20.
			// Only x is used, so the text moves sideways.
			Vector3 proj = Vector3.Dot(relativePos, textForward) * textForward;

			Vector3 relativeProj = Vector3.Dot(worldCameraForward, textForward) * textForward;

			float scalingFactor = proj.magnitude / relativeProj.magnitude; //ratio of the two projections lengths

			Vector3 pointForward = worldCameraPos + (worldCameraForward * scalingFactor);

			Vector3 finalPos = new Vector3(pointForward.x, Text.transform.position.y, Text.transform.position.z);

			Text.transform.position = finalPos;
		}
	}

	public void ShowText(bool show = true)
	{
		// Runs when visibility must change, or when showing during a fade-out, which cancels that
		// tween on this object and fades back in.
		if(Text != null && (Text.gameObject.activeInHierarchy != show || (show && _fadingOut)))
		{
			if(_fadingOut)
			{
				LeanTween.cancel(gameObject);
			}
			_fadingOut = !show;
			if(show)
			{
				Text.gameObject.SetActive(true);
			}
			// The bools convert to 0 or 1, so showing fades alpha from 0 to 1 and hiding from 1 to
			// 0.
			float from = Convert.ToSingle(!show);
			float to = Convert.ToSingle(show);
			LeanTween.value(gameObject, from,to, FadeDuration).setOnUpdate((float value) => {
				if(Text != null)
				{
					Text.color = new Color(Text.color.r, Text.color.g, Text.color.b, value);
				}
			}).setOnComplete(() => {
				if(!show)
				{
					_fadingOut = false;
				}
				if(!show && Text != null)
				{
					Text.gameObject.SetActive(false);
				}
			});
		}
	}

	public void OnDestroy()
	{
		LeanTween.cancel(gameObject);
	}
}
