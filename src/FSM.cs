using System;
using System.Collections.Generic;

/// <summary>
/// A stack of states. Only the top state runs; the ones below it are suspended or not entered yet.
/// Chain collects states that PushChain, PushChainNext or PushChainLast then put on the stack so
/// that they run in the order they were chained. A pushed state is entered on the next tick unless
/// the push asks for it at once. FSMManager ticks every FSM it created once a frame.
/// </summary>
public class FSM
{
	// The last element is the top of the stack.
	private List<FSMBase> _stack = new List<FSMBase>();
	private List<FSMBase> _chain = new List<FSMBase>();
	// The state last entered or resumed and not suspended since.
	private FSMBase _current;

	/// <summary>
	/// The top of the stack, entered or not, or null when the stack is empty.
	/// </summary>
	public FSMBase GetState()
	{
		return _stack.Count > 0 ? _stack[_stack.Count - 1] : null;
	}

	/// <summary>
	/// Chained states count only once they are pushed.
	/// </summary>
	public bool IsEmpty()
	{
		return _stack.Count == 0;
	}

	public bool ContainsStateInStack(string stateName)
	{
		return NumStateInStack(stateName) > 0;
	}

	public int NumStateInStack(string stateName)
	{
		int count = 0;
		for (int i = 0; i < _stack.Count; ++i)
		{
			if (_stack[i].Name == stateName)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Puts the state on top. With enterNow the state below is suspended and this one entered
	/// before the call returns; otherwise both happen on the next tick.
	/// </summary>
	public void PushState(FSMBase state, bool enterNow = false)
	{
		state._myFSM = this;
		_stack.Add(state);
		if (enterNow)
		{
			Activate();
		}
	}

	/// <summary>
	/// Puts the state just below the top, so it runs when the top state exits. Several calls in a
	/// row run last-pushed first.
	/// </summary>
	public void PushNext(FSMBase state)
	{
		state._myFSM = this;
		_stack.Insert(Math.Max(0, _stack.Count - 1), state);
	}

	/// <summary>
	/// Puts the state at the bottom, so it runs after everything already waiting.
	/// </summary>
	public void PushLast(FSMBase state)
	{
		state._myFSM = this;
		_stack.Insert(0, state);
	}

	/// <summary>
	/// Queues the state for the next PushChain*. Nothing runs until then.
	/// </summary>
	public void Chain(FSMBase state)
	{
		state._myFSM = this;
		_chain.Add(state);
	}

	/// <summary>
	/// Puts the chain on top, first chained state highest.
	/// </summary>
	public void PushChain(bool enterNow = false)
	{
		insertChain(_stack.Count);
		if (enterNow)
		{
			Activate();
		}
	}

	/// <summary>
	/// Puts the chain just below the top, so it runs when the top state exits.
	/// </summary>
	public void PushChainNext()
	{
		insertChain(Math.Max(0, _stack.Count - 1));
	}

	/// <summary>
	/// Puts the chain at the bottom, after everything already waiting.
	/// </summary>
	public void PushChainLast()
	{
		insertChain(0);
	}

	private void insertChain(int index)
	{
		// Reversed so that the first chained state sits highest and runs first.
		_chain.Reverse();
		_stack.InsertRange(index, _chain);
		_chain.Clear();
	}

	/// <summary>
	/// Exits the highest state of that name, wherever it is in the stack. Does nothing when none is
	/// there.
	/// </summary>
	public void PopState(string stateName)
	{
		for (int i = _stack.Count - 1; i >= 0; --i)
		{
			if (_stack[i].Name == stateName)
			{
				ExitState(_stack[i]);
				break;
			}
		}
	}

	/// <summary>
	/// Empties the stack, top first. Entered states get OnExit; the others are dropped. States that
	/// an OnExit pushes stay, and are entered on the next tick.
	/// </summary>
	public void PopAll()
	{
		List<FSMBase> popped = new List<FSMBase>(_stack);
		_stack.Clear();
		for (int i = popped.Count - 1; i >= 0; --i)
		{
			exit(popped[i]);
		}
	}

	/// <summary>
	/// Pops everything, drops the pending chain and stops the ticks.
	/// </summary>
	public void Shutdown()
	{
		_chain.Clear();
		PopAll();
		_current = null;
		FSMManager.RemoveFSM(this);
	}

	/// <summary>
	/// The state is off the stack before its OnExit runs, so OnExit sees the machine without it.
	/// </summary>
	internal void ExitState(FSMBase state)
	{
		if (_stack.Remove(state))
		{
			exit(state);
			Activate();
		}
	}

	/// <summary>
	/// One frame: enters or resumes the top state if it changed, updates it, then gives every
	/// entered state its OnAlwaysUpdate.
	/// </summary>
	public void Update()
	{
		Activate();
		if (_current != null)
		{
			_current.OnUpdate();
		}

		FSMBase[] states = _stack.ToArray();
		for (int i = states.Length - 1; i >= 0; --i)
		{
			// Skips states that exited earlier in this frame.
			if (states[i]._entered)
			{
				states[i].OnAlwaysUpdate();
			}
		}
	}

	public void LateUpdate()
	{
		Activate();
		if (_current != null)
		{
			_current.OnLateUpdate();
		}
	}

	private void exit(FSMBase state)
	{
		if (state._entered)
		{
			state._entered = false;
			state.OnExit();
		}
	}

	/// <summary>
	/// Brings the running state in line with the top of the stack: the old one is suspended if it
	/// is still on the stack, and the top one entered the first time or resumed after that. An
	/// OnEnter that exits or pushes at once moves things on again before this returns.
	/// </summary>
	private void Activate()
	{
		FSMBase top = GetState();
		while (top != _current)
		{
			if (_current != null && _stack.Contains(_current))
			{
				_current.OnSuspend();
			}
			_current = top;
			if (top != null)
			{
				if (top._entered)
				{
					top.OnResume();
				}
				else
				{
					top._entered = true;
					top.OnEnter();
				}
			}
			top = GetState();
		}
	}
}
