/*
 * Holds a pit's state. Every assignment to MyState raises PitStateChanged, even when the value is
 * unchanged.
 */
using System;

[Serializable]
public class PitfallModel
{
	public enum PitState
	{
		TRAP_SET=0,
		OPEN,
		CLOSED,
		TRAPPED = TRAP_SET
	}

	public readonly LANVANIAEvent<PitState> PitStateChanged = new LANVANIAEvent<PitState>();

	public PitfallModel() : base()
	{
		_state = PitState.TRAP_SET;
	}

	public PitState MyState
	{
		get {return _state;}
		set {
			_state = value;
			PitStateChanged.Invoke(_state);
		}
	}

	private PitState _state;
}
