/*
 * Sets Unity's global time scale to the constructed value and exits at once. A value of 0 pauses
 * scaled time.
 */
using UnityEngine;

public class ActionSetTimeScale : FSMBase
{
	private float _scale;
	
	public ActionSetTimeScale( float scale )
	{
		_scale = scale;
	}
	
	public override void OnEnter()
	{
		Time.timeScale = _scale;
		ExitState();
	}
}
