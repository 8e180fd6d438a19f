/// <summary>
/// Base of every state and action an FSM runs. The FSM calls OnEnter when the state first reaches
/// the top of its stack, OnSuspend when another state is pushed over it, OnResume when it is back
/// on top, and OnExit when it leaves the stack. OnUpdate and OnLateUpdate run only for the state on
/// top; OnAlwaysUpdate runs every frame for every entered state, suspended ones included.
/// </summary>
public abstract class FSMBase
{
	/// <summary>
	/// The machine this state was pushed or chained on.
	/// </summary>
	protected internal FSM _myFSM;

	/// <summary>
	/// Set by the FSM once OnEnter has run, so a state uncovered later is resumed, not entered.
	/// </summary>
	internal bool _entered;

	/// <summary>
	/// The class name, which is what ContainsStateInStack, NumStateInStack and PopState match.
	/// </summary>
	public string Name
	{
		get { return GetType().Name; }
	}

	public virtual void OnEnter()
	{
	}

	public virtual void OnExit()
	{
	}

	public virtual void OnUpdate()
	{
	}

	public virtual void OnLateUpdate()
	{
	}

	public virtual void OnAlwaysUpdate()
	{
	}

	public virtual void OnSuspend()
	{
	}

	public virtual void OnResume()
	{
	}

	/// <summary>
	/// Asks the state to leave. The base does nothing: a state that can be asked overrides this,
	/// winds down, and calls ExitState when it is done.
	/// </summary>
	public virtual void RequestExit()
	{
	}

	/// <summary>
	/// Leaves the machine at once: the state is taken off the stack, OnExit runs, and the state now
	/// on top is entered or resumed. Does nothing when the state is no longer on the stack.
	/// </summary>
	public void ExitState()
	{
		if (_myFSM != null)
		{
			_myFSM.ExitState(this);
		}
	}
}
