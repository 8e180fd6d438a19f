/*
 * Makes three cloud layers each circle around their starting positions, out of step with one
 * another, and hides the cloud object while a BREAK clip plays. Awake starts one endless tween per
 * layer, OnClipStarted responds to FTUE animation clips, and OnDestroy cancels the tweens on the
 * same three layer objects.
 */
using UnityEngine;

public class FTUEObstacleBuilder : MonoBehaviour, IFTUEAnimListener
{
	public GameObject cloudObject;
	public SpriteRenderer cloudLayerFront;
	public SpriteRenderer cloudLayerMid;
	public SpriteRenderer cloudLayerBack;

	public float cloudOscilateAmp = 0.1f;
	public float cloudOscilateFrequency = 1;
	public float cloudOffsetDelay = 0.1f;

	public void Awake()
	{
		// All three layers must be assigned; otherwise none of them moves and an error is logged.
		if (cloudLayerFront != null && cloudLayerMid != null & cloudLayerBack != null)
		{
			StartOscillation(cloudLayerFront.gameObject, cloudLayerFront.transform.localPosition, 0);
			StartOscillation(cloudLayerMid.gameObject, cloudLayerMid.transform.localPosition, cloudOffsetDelay);
			// The delays 0, d and 2d make the layers trail each other; with the default 0.1 that
			// is 0, 0.1 and 0.2 seconds.
			StartOscillation(cloudLayerBack.gameObject, cloudLayerBack.transform.localPosition, cloudOffsetDelay * 2);
		}
		else
		{
			Log.Error(this, "FTUE Cloud layers not attached to " + this.gameObject.name);
		}
	}

	public void OnClipStarted(FTUEAnimClip clip)
	{
		// The cloud is shown again at every clip start, so only a BREAK clip leaves it hidden, and
		// a null clip leaves it visible.
		cloudObject.SetActive(true);

		if (clip != null)
		{
			switch (clip.Type)
			{
				case AnimationType.BREAK:
					{
						cloudObject.SetActive(false);
					}
					break;
				default:
					Log.Debug(this, "No animation handling for state: " + clip.Type);
					break;
			}
		}
	}

	public void StartOscillation(GameObject cloudObject, Vector3 startPosition, float delay)
	{
		// val runs from 0 to 1 over cloudOscilateFrequency seconds and repeats, so sin and cos
		// trace a circle of radius cloudOscilateAmp; at val 0.25 the offset is (amp, 0).
		LeanTween.value(cloudObject, 0f, 1f, 1f * cloudOscilateFrequency).setOnUpdate((float val) =>
		{
			if (cloudObject != null)
			{
				Vector3 pos = startPosition;

				float xOffset = Mathf.Sin(2 * Mathf.PI * val) * cloudOscilateAmp;
				float yOffset = Mathf.Cos(2 * Mathf.PI * val) * cloudOscilateAmp;
				pos.x += xOffset;
				pos.y += yOffset;

				cloudObject.transform.localPosition = pos;
			}
		}).setRepeat(-1).setDelay(delay);
	}

	public void OnDestroy()
	{
		LeanTween.cancel(cloudLayerFront.gameObject);
		LeanTween.cancel(cloudLayerMid.gameObject);
		LeanTween.cancel(cloudLayerBack.gameObject);
	}
}
