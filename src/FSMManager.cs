using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the game's state machines and ticks them. The first CreateFSM adds a kept "FSMManager"
/// object whose Update and LateUpdate run every FSM, in the order they were made.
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
		for (int i = 0; i < fsms.Length; ++i)
		{
			fsms[i].Update();
		}
	}

	void LateUpdate()
	{
		FSM[] fsms = _fsms.ToArray();
		for (int i = 0; i < fsms.Length; ++i)
		{
			fsms[i].LateUpdate();
		}
	}
}
