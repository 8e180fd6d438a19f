/*
 * Moves each cloud segment endlessly around a circle in its local X-Y plane, starting every tween
 * once in Awake. Each segment gets a larger phase offset, so the motion ripples along the array,
 * and OnDestroy cancels the tweens.
 */
using UnityEngine;

public class WinStreakCloud : MonoBehaviour {

	public Transform[] CloudSegments;
	public float CloudOscilateAmp = 0.1f;
	public float CloudOscilateFrequency = 1.0f;
	public float CloudCascadeDelay = 0.1f;

	public void Awake()
	{
		OscilateClouds(CloudCascadeDelay,CloudOscilateFrequency,CloudOscilateAmp);

	}

	protected void OscilateClouds(float cascadeDelay,float frequency,float amp)
	{
		// initialize the cascade delay so first cloud is at zero
		float delay = 0;
		
		foreach(Transform cloud in CloudSegments)
		{
			if(cloud != null)
			{
				StartOscillation(cloud.gameObject, cloud.localPosition, delay, frequency,amp);
				// The offset grows only for non-null segments; with the defaults the offsets are
				// 0, 0.1, 0.2 and so on.
				delay+=cascadeDelay;
			}
		}
	}
	
	public void StartOscillation(GameObject cloudObject, Vector3 center, float delay, float frequency, float amp)
	{
		if(frequency != 0)
		{
			// One tween pass is one period, 1/frequency seconds, repeated forever; a zero
			// frequency leaves the cloud still.
			LeanTween.value( cloudObject, 0f, 1.0f, 1.0f/frequency )
			.setOnUpdate( (float val) => 
			             {
				if(cloudObject!= null)
				{
					Vector3 oscillationOffset = center;
					// The delay is added to the cycle fraction, so it shifts phase in cycles, not
					// seconds: 0.25 puts the cloud a quarter turn ahead.
					float x = Mathf.Sin(2.0f * Mathf.PI * (val + delay)) * amp;
					float y = Mathf.Cos(2.0f * Mathf.PI * (val + delay)) * amp;
					
					oscillationOffset.x += x;
					oscillationOffset.y += y;
					cloudObject.transform.localPosition = new Vector3(oscillationOffset.x,oscillationOffset.y,cloudObject.transform.localPosition.z);
				}
			} ).setRepeat(-1);
		}
	}

	public void OnDestroy()
	{
		// The tweens are keyed to each segment's GameObject, so each segment is cancelled as well.
		LeanTween.cancel(gameObject);
		foreach(Transform segment in CloudSegments)
		{
			if(segment != null)
				LeanTween.cancel(segment.gameObject);
		}
	}
}
