using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the game's state machines and ticks them. The first CreateFSM adds a kept "FSMManager"
/// object whose Update and LateUpdate run every FSM, the last made first: GameManager makes the
/// world FSM before the action FSM, and an action waiting on the world (ActionLoadBoardLevel on
/// the board the world's CheckCleanup destroys) must see the world's request done by the engine
/// at the end of a frame before it goes on.
/// </summary>
public class FSMManager : MonoBehaviour
{
	private static FSMManager instance;
	private static List<FSM> _fsms = new List<FSM>();

	public static FSM CreateFSM()
	{
		if (instance == null)
		{
			GameObject go = new GameObject("FSMManager");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<FSMManager>();
		}

		FSM fsm = new FSM();
		_fsms.Add(fsm);
		return fsm;
	}

	/// <summary>
	/// Called by FSM.Shutdown, so a machine that was shut down is no longer ticked.
	/// </summary>
	internal static void RemoveFSM(FSM fsm)
	{
		_fsms.Remove(fsm);
	}

	void Update()
	{
		// A copy, so an FSM made or shut down during the tick joins or leaves on the next one.
		FSM[] fsms = _fsms.ToArray();
		for (int i = fsms.Length - 1; i >= 0; --i)
		{
			fsms[i].Update();
		}
	}

	void LateUpdate()
	{
		FSM[] fsms = _fsms.ToArray();
		for (int i = fsms.Length - 1; i >= 0; --i)
		{
			fsms[i].LateUpdate();
		}
	}
}
