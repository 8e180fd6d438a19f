/*
 * Safari state whose enter, exit and update handlers are all empty.
 */
using UnityEngine;

public class StateSafari : FSMBase
{
	public override void OnEnter() 
	{
	}

	public override void OnExit()
	{
	}

	public override void OnUpdate()
	{
	}
}
