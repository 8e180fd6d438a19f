/*
 * Shows one level node in one of four states by toggling five child objects; setting MyState,
 * directly or through Init, applies the state at once.
 */
using UnityEngine;

public class ContentEventGuideNode : MonoBehaviour 
{	
	public enum State
	{
		CURRENT,
		COMPLETED,
		LOST,
		LOCKED
	}

	public GameObject Active;
	public GameObject Failed;
	public GameObject LevelNum;
	public GameObject Check;
	public GameObject Lock;

	private State _myState;
	public State MyState
	{
		get
		{
			return _myState;
		}

		set
		{
			_myState = value;
			ChangeState();
		}
	}

	public void Init(State s)
	{
		MyState = s;
	}

	public void ChangeState()
	{
		// If any child is unassigned, nothing visible changes, though the new state is still
		// stored.
		if(HasComponents())
		{
			// All five children are switched off first, so only the pieces for the new state end
			// up on.
			Active.SetActive(false);
			LevelNum.SetActive(false);
			Check.SetActive(false);
			Failed.SetActive(false);
			Lock.SetActive(false);
			
			if(MyState == State.CURRENT)
			{
				Active.SetActive(true);
				LevelNum.SetActive(true);
			}
			else if(MyState == State.LOST)
			{
				Failed.SetActive(true);
			}
			else if(MyState == State.COMPLETED)
			{
				Active.SetActive(true);
				Check.SetActive(true);
			}
			else if(MyState == State.LOCKED)
			{
				Active.SetActive(true);
				Lock.SetActive(true);
			}
		}
	}

	private bool HasComponents()
	{
		bool hasComponents = Active!=null && 
			Failed!=null && 
				LevelNum!=null && 
					Check!=null &&
						Lock!=null;
		
		return hasComponents;
	}
}
