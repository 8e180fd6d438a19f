/*
 * Animates two rainbow objects that circle each other, tilt and pulse in scale, then puts them
 * back and hides them. Awake stores the local positions of the two roots and the euler rotations
 * of the two models, writes that pose back hidden at unit scale, then plays at once. PlayEffect
 * shows both roots and runs a 0-to-1 LeanTween over OveralDuration into EffectUpdate, with
 * EndEffect on completion, before the base class starts the child particle systems. Each step does
 * nothing unless its referenced objects are assigned.
 */
using System;
using UnityEngine;

public class DoubleRainbowMergeEffectController : EffectController
{
	public GameObject rainbow1;

	public GameObject rainbow2;

	public GameObject rainbowModel1;

	public GameObject rainbowModel2;

	/// <summary>
	/// Added to a base radius of 0.5 after being scaled by TranslationAmpCurve, so this sets how
	/// far the circle radius swings.
	/// </summary>
	public float TranslationAmp = 0.6f;

	public float RotationAmp = 20f;

	public float ScaleAmount = 2f;

	public float TranslationFrequency = 2f;

	public float RotationFrequency = 2f;

	public float ScaleFrequency = 2f;

	public AnimationCurve RotationAmpCurve;

	public AnimationCurve TranslationAmpCurve;

	public AnimationCurve ScaleCurve;

	public AnimationCurve TranslationFrequencyCurve;

	private Vector3 _originalPosition1;

	private Vector3 _originalPosition2;

	private Vector3 _originalRotation1;

	private Vector3 _originalRotation2;

	/// <summary>
	/// InitEffect must run before ResetEffect, because ResetEffect writes back the pose that
	/// InitEffect captured.
	/// </summary>
	public override void Awake()
	{
		InitEffect();
		ResetEffect();
		PlayEffect();
	}

	private void InitEffect()
	{
		if (rainbow1 != null && rainbow2 != null && rainbowModel1 != null && rainbowModel2 != null)
		{
			_originalPosition1 = rainbow1.transform.localPosition;
			_originalPosition2 = rainbow2.transform.localPosition;
			_originalRotation1 = rainbowModel1.transform.localRotation.eulerAngles;
			_originalRotation2 = rainbowModel2.transform.localRotation.eulerAngles;
		}
	}

	private void ResetEffect()
	{
		if (rainbow1 != null && rainbow2 != null && rainbowModel1 != null && rainbowModel2 != null)
		{
			rainbow1.transform.localPosition = _originalPosition1;
			rainbow2.transform.localPosition = _originalPosition2;
			rainbowModel1.transform.localRotation = Quaternion.Euler(_originalRotation1);
			rainbowModel2.transform.localRotation = Quaternion.Euler(_originalRotation2);
			rainbowModel1.transform.localScale = Vector3.one;
			rainbowModel2.transform.localScale = Vector3.one;
			rainbow1.SetActive(value: false);
			rainbow2.SetActive(value: false);
		}
	}

	public override void PlayEffect()
	{
		if (rainbow1 != null && rainbow2 != null)
		{
			rainbow1.SetActive(value: true);
			rainbow2.SetActive(value: true);
			// The tween is registered on this gameObject, so the cancel in OnDestroy stops it and
			// its callbacks.
			LeanTween.value(base.gameObject, 0f, 1f, OveralDuration).setOnUpdate((Action<float>)EffectUpdate).setOnComplete((Action)EndEffect);
		}
		base.PlayEffect();
	}

	private void EffectUpdate(float value)
	{
		if (rainbow1 != null && rainbow2 != null && rainbowModel1 != null && rainbowModel2 != null)
		{
			// Circle radius: with the default amp of 0.6 and a curve value of 1, the radius is 0.5
			// + 0.6 = 1.1.
			float num = 0.5f + TranslationAmp * TranslationAmpCurve.Evaluate(value);
			float num2 = RotationAmp * RotationAmpCurve.Evaluate(value);
			float num3 = ScaleAmount * ScaleCurve.Evaluate(value);
			// Angle in radians: with frequency 2 and a curve value of 1, progress 0.25 gives
			// 2π·0.25·2 = π, which is half a turn.
			float f = (float)Math.PI * 2f * value * TranslationFrequency * TranslationFrequencyCurve.Evaluate(value);
			float f2 = (float)Math.PI * 2f * value * RotationFrequency;
			float num4 = Mathf.Cos(f) * num;
			float num5 = Mathf.Sin(f) * num;
			// The offsets for the two roots mirror each other, and the 0.5 shift means a radius of
			// 0.5 at angle 0 leaves both roots at their stored positions. With radius 1.1 at angle
			// 0, rainbow1 moves -0.6 on X and rainbow2 moves +0.6. Z is forced to 0 for both.
			float x = 0f - num4 + 0.5f;
			float y = 0f + num5;
			rainbow1.transform.localPosition = new Vector3(_originalPosition1.x + x, _originalPosition1.y + y, 0f);
			float x2 = 0f + num4 - 0.5f;
			float y2 = 0f - num5;
			rainbow2.transform.localPosition = new Vector3(_originalPosition2.x + x2, _originalPosition2.y + y2, 0f);
			// The sine part tilts X and the cosine part tilts Z, with opposite signs on the two
			// models, and Y gets a constant extra 1 degree.
			float num6 = Mathf.Cos(f2) * num2;
			float num7 = Mathf.Sin(f2) * num2;
			rainbowModel1.transform.localRotation = Quaternion.Euler(_originalRotation1 + new Vector3(0f - num7, 1f, 0f - num6));
			rainbowModel2.transform.localRotation = Quaternion.Euler(_originalRotation2 + new Vector3(num7, 1f, num6));
			// Both models share one uniform scale, so a curve value of 0 shrinks them to nothing.
			rainbowModel1.transform.localScale = Vector3.one * num3;
			rainbowModel2.transform.localScale = Vector3.one * num3;
		}
	}

	/// <summary>
	/// Restores position and rotation and hides both roots, but leaves the scale at its last
	/// tweened value until ResetEffect runs.
	/// </summary>
	private void EndEffect()
	{
		if (rainbow1 != null && rainbow2 != null && rainbowModel1 != null && rainbowModel2 != null)
		{
			rainbow1.transform.localPosition = _originalPosition1;
			rainbow2.transform.localPosition = _originalPosition2;
			rainbowModel1.transform.localRotation = Quaternion.Euler(_originalRotation1);
			rainbowModel2.transform.localRotation = Quaternion.Euler(_originalRotation2);
			rainbow1.SetActive(value: false);
			rainbow2.SetActive(value: false);
		}
	}

	public void OnDestroy()
	{
		LeanTween.cancel(base.gameObject);
	}
}
