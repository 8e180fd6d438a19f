/*
 * Repeats a scale punch on this icon forever. After 3 s it runs a punch, a second punch 0.5 s
 * later, then after 3 more seconds it snaps the scale to the factor and starts again. Every call
 * is registered on this gameObject, so the cancel in OnDestroy ends the loop.
 */
using UnityEngine;

public class EffectNoticeIcon : MonoBehaviour
{
	private const float EFFECT_ICON_SCALE_UP_FACTOR = 2.142611f;

	private void Start()
	{
		LeanTween.delayedCall(base.gameObject, 3f, (System.Action)delegate
		{
			StartNoticeEffect();
		});
	}

	private void StartNoticeEffect()
	{
		// Clears anything still pending on this object from the previous round, so loops don't
		// pile up.
		LeanTween.cancel(base.gameObject);
		LeanTween.scale(base.gameObject, new Vector3(1f, 1f, 1f), 1f).setEase(LeanTweenType.punch);
		LeanTween.delayedCall(base.gameObject, 0.5f, (System.Action)delegate
		{
			LeanTween.scale(base.gameObject, new Vector3(1f, 1f, 1f), 1f).setEase(LeanTweenType.punch);
			LeanTween.delayedCall(base.gameObject, 3f, (System.Action)delegate
			{
				base.gameObject.transform.localScale = Vector3.one * EFFECT_ICON_SCALE_UP_FACTOR;
				StartNoticeEffect();
			});
		});
	}

	private void OnDestroy()
	{
		LeanTween.cancel(base.gameObject);
	}
}
