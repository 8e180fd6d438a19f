/*
 * Plays the FTUEAnimBoard components on this object's direct children one after another, in an
 * endless loop. Start collects the boards, subscribes to their finished events, and plays board 0
 * after ResetTime. Each finished event starts Reset, which waits, hides the current board,
 * advances currentSet and schedules the next board. After the last board, AnimationComplete fires,
 * currentSet wraps to 0 and every board is reset after the delay.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class FTUEAnimationController : MonoBehaviour
{
	//use this to get the anim boards  and manage them
	//play the boards 

	public enum AnimationState
	{
		IDLE,
		PLAYING,
		TRANSITION,
		FINISHING
	}

	public float ResetTime = 2f;


	/*
		* Reference to ui rawImage element to render game objects using camera
		*/
	public RawImage _renderTexture;


	public LANVANIAEvent AnimationComplete { get; private set; }

	//List of all animBoards
	List<FTUEAnimBoard> AnimBoards = new List<FTUEAnimBoard>();
	/*
		* To hold the current animation state
		*/
	private AnimationState _myAnimState;

	/// <summary>
	/// min load time for reset to occur .
	/// </summary>
	private const float MIN_RESET_TIME = 0.5f;

	/// <summary>
	/// The current set of boards being played
	/// </summary>
	private int currentSet;

	private float time;

	void Awake ()
	{
		AnimationComplete = new LANVANIAEvent ();
	}

	void Start ()
	{
		// A ResetTime below the minimum is raised to it, so a value of 0.2 becomes 0.5.
		if (this.ResetTime < FTUEAnimationController.MIN_RESET_TIME) {
			this.ResetTime = FTUEAnimationController.MIN_RESET_TIME;
		}

		this.currentSet = 0;
		_myAnimState = AnimationState.IDLE;

		Init ();

		StartCoroutine (StartAnimationWithDelay (ResetTime));
	}

	void Init ()
	{
		// Play order follows the child order in the hierarchy, and children without the component
		// are skipped.
		foreach (Transform child in transform) {

			FTUEAnimBoard animBoard = child.gameObject.GetComponent<FTUEAnimBoard> ();

			if (animBoard != null) {
				AnimBoards.Add (animBoard);
			}
		}

		for (int i = 0; i < AnimBoards.Count; i++) {
			
			FTUEAnimBoard animBoard = AnimBoards[i];

			if (animBoard != null)
			{
				animBoard.Init(_renderTexture);
				// Every board calls the same handler, so currentSet decides which board Reset
				// hides.
				animBoard.BoardAnimationFinishedEvent.Register(OnAnimTransition);
			}
		}
	}

	void OnAnimTransition()
	{
		StartCoroutine (Reset (ResetTime));
	}

	void OnDestroy ()
	{
		StopAllCoroutines ();

		for (int i = 0; i < AnimBoards.Count; i++) {

			// Unsubscribes the handlers that Init registered, so the boards stop calling back into
			// this destroyed controller.
			AnimBoards [i].BoardAnimationFinishedEvent.UnRegister (OnAnimTransition);
		}
	}

	void PlayAnimation (int num)
	{
		if (num < 0 || num >= AnimBoards.Count) {
			Log.Error (this, "Accessing a anim board index that is out of range");
			return;
		} else if (AnimBoards [num] == null) {
			Log.Error (this, "FTUEAnimBoard component not found");
			return;
		}

		_myAnimState = AnimationState.PLAYING;
		AnimBoards [num].MakeBoardVisible (true);
		AnimBoards [num].AnimateBoard ();

	}

	void resetAnimation (int num, float resetTime)
	{
		// The board is hidden and advanced only while PLAYING, so a finished event that arrives
		// during TRANSITION cannot skip a board.
		if (_myAnimState == AnimationState.PLAYING) {
			Assert.That (num >= 0 && num < AnimBoards.Count, "Accessing a anim board index that is out of range");
			Assert.That (AnimBoards [num].GetComponent<FTUEAnimBoard> () != null, "FTUEAnimBoard component not found");
			
			_myAnimState = AnimationState.TRANSITION;
			var animBoard = AnimBoards [num];
			animBoard.MakeBoardVisible (false);

			currentSet++;
			// With three boards, the third finish moves currentSet to 3, which fires completion
			// and wraps it to 0.
			if (currentSet == AnimBoards.Count) {
				AnimationComplete.Invoke ();
				currentSet = 0;

				for (int i = 0; i < AnimBoards.Count; i++) {
					LeanTween.delayedCall (gameObject, resetTime, AnimBoards [i].ResetBoard);
				}

			}
		}
	}

	#region Coroutines
	IEnumerator StartAnimationWithDelay (float delay)
	{
		yield return new WaitForSeconds (delay);

		PlayAnimation (currentSet);
	}

	IEnumerator Reset (float delay)
	{
		yield return new WaitForSeconds (delay);

		// The same delay sets when the boards reset, and the next play waits ResetTime, so with
		// the defaults both happen 2 seconds later.
		resetAnimation (currentSet, delay);

		//Repeat animations after a delay
		StartCoroutine (StartAnimationWithDelay (ResetTime));
	}
	#endregion
}
