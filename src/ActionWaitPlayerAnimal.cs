/*
 * Waits for the player animal to be ready. If a new animal was selected, it exits on the
 * animal-ready event. Otherwise it polls each update and exits once the local player's animal is
 * idle.
 */
using UnityEngine;

public class ActionWaitPlayerAnimal : FSMBase
{
	/// <summary>
	/// True when idle polling replaces waiting on the event.
	/// </summary>
	bool _doUpdateMethod;

	public override void OnEnter()
	{
		if ((PlayerManager.LocalPlayer != null) && (PlayerManager.LocalPlayer.IsNewAnimalSelected()))
		{
			WorldEventManager.RegisterForEvent(WorldEventType.ANIMAL_READY_FOR_UPDATE, ready);
			_doUpdateMethod = false;
		}
		else
		{
			_doUpdateMethod = true;
		}
	}

	void ready(object param = null)
	{
		WorldEventManager.UnRegisterForEvent(WorldEventType.ANIMAL_READY_FOR_UPDATE, ready);
		ExitState();
	}

	public override void OnUpdate()
	{
		if ((_doUpdateMethod) && (PlayerManager.LocalPlayer != null) && (PlayerManager.LocalPlayer.PlayerAnimal != null) && (PlayerManager.LocalPlayer.PlayerAnimal.IsIdle()))
		{
			ExitState();
		}
	}
}
