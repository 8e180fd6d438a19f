using System;
using UnityEngine;

/// <summary>
/// Use play sound FX in prefab instead of animation to avoid linking array issues when changing scripts. Also simplifies SFX use.
/// </summary>
public class PlaySFXParam : StateMachineBehaviour {

	[SerializeField]
	private float DelaySeconds;

	[SerializeField]
	private string SFXName = string.Empty;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Only a positive delay uses the delayed overload; zero or a negative delay plays the
		// sound as soon as the state is entered.
		if (DelaySeconds > 0.0f)
		{
			SoundManager.PlaySFX(SFXName, DelaySeconds);
		}
		else
		{
			SoundManager.PlaySFX(SFXName);
		}
	}
}


public class RandomizeIntParam : StateMachineBehaviour
{
	[SerializeField]
	private string ParamName;

	[SerializeField]
	private int MaxParamValue = 1;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (MaxParamValue > 0)
		{
			// Random.value can return exactly 1, so the cast can equal MaxParamValue; the modulo
			// folds that to 0. The result is always 1..MaxParamValue (for 3: 0.5 gives 1, then 2).
			int val = (int)(UnityEngine.Random.value * MaxParamValue) % MaxParamValue + 1;
			animator.SetInteger( ParamName, val );
		}
	}
}
