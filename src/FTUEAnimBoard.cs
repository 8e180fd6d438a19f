using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Collects the FTUEAnimation components under this object and on it, starts them together, and
/// raises BoardAnimationFinishedEvent 0.5 s after each registered sequence has reported finishing
/// once.
/// </summary>
public class FTUEAnimBoard : MonoBehaviour 
{
	
	public float ClipIntermission;
	public float Duration = MIN_DURATION;

	// animation sequences on the board and the target objects
	public List<FTUEAnimation> AnimTargets = new List<FTUEAnimation>();

	private const float MIN_DURATION = 0.3f;

	// board
	private GameObject board;
	// child blocks containing animation scripts
	private List<GameObject> _myChildBlocks = new List<GameObject>();
	private int _numTotalSequences = 0; // total animation sequences
	private int _numCompleteSequences = 0; // number of animation sequences done so far
	private RawImage _renderTexture;


	private LANVANIAEvent _boardAnimationFinishedEvent = new LANVANIAEvent();
	public LANVANIAEvent BoardAnimationFinishedEvent { get { return _boardAnimationFinishedEvent; } }

	private void Awake()
	{
		// Duration never goes below 0.3 s, and a ClipIntermission of zero counts as unset and
		// becomes 0.1 s.
		if(Duration < MIN_DURATION) Duration = MIN_DURATION;
		if(ClipIntermission == 0) ClipIntermission = 0.1f;
	}

	// setting shared variables with all FTUE Anim Clips
	// animation sequences are stored in Game Object children which define the target to be animated
	public void Init(RawImage renderTexture = null)
	{
		// must call this to init the number of animation sequences you need the tutorial to wait for
		_numTotalSequences = _numCompleteSequences = 0;
		// With no render texture, only the animation targets fade and the texture alpha stays as
		// it is.
		_renderTexture = renderTexture;

		foreach(Transform child in transform)
		{
			// command blocks (animation sequences)
			FTUEAnimation[] childUpdate = child.GetComponentsInChildren<FTUEAnimation>();
			foreach(FTUEAnimation anim in childUpdate)
			{
				// setup animation target and set duration
				if(anim != null)
				{
					// A MoveTime of zero counts as unset and takes the board Duration.
					if(anim.MoveTime == 0.0f)
						anim.MoveTime = Duration;
					AnimTargets.Add(anim);
					anim.AnimationFinishedEvent.Register(OnAnimClipFinish);
					_numTotalSequences++;
				}

				_myChildBlocks.Add(anim.gameObject);
			}
		}

		// The board's own FTUEAnimation counts as one more sequence to wait for.
		FTUEAnimation updateMyself = gameObject.GetComponent<FTUEAnimation>();
		if(updateMyself != null)
		{
			AnimTargets.Add(updateMyself);
			updateMyself.AnimationFinishedEvent.Register(OnAnimClipFinish);
			_numTotalSequences++;
		}

		// nothing to animate
		if(_numTotalSequences == 0)
			Log.Error(this, "No animation sequences exist for this FTUE object.");

		// Init always leaves the board hidden, so callers must show it before animating.
		MakeBoardVisible( false );

	}

	public void MakeBoardVisible( bool visible )
	{
		float fadeValue = visible ? 1f : 0f;

		// Showing activates first so the fade-in tweens can run. Hiding waits the 0.3 s fade
		// length before deactivating, so the fade-out is seen.
		if ( visible )
		{
			LeanTween.cancel( gameObject );
			gameObject.SetActive( true );
		}
		else
			LeanTween.delayedCall( gameObject, MIN_DURATION, ()=> gameObject.SetActive(false) );

		// fade
		if ( _renderTexture != null ) LeanTween.value(gameObject, _renderTexture.color.a, fadeValue, MIN_DURATION).setOnUpdate((float val)=> 
		{ 
			_renderTexture.color = new Color(_renderTexture.color.r, _renderTexture.color.g, _renderTexture.color.b, val); 
		} );

		for ( int i=0; i<AnimTargets.Count; i++ )
		{
		  if ( visible )
		  {
		    // Targets marked HideOnStart keep their alpha when the board is shown, but every
		    // target fades out when it is hidden.
		    if ( !AnimTargets[i].HideOnStart )
		      AnimTargets[i].Fade( fadeValue, MIN_DURATION, LeanTweenType.linear );
		  }
		  else
		    AnimTargets[i].Fade( fadeValue, MIN_DURATION, LeanTweenType.linear );

		}

	}

	public void ResetBoard()
	{
		// Only the completed count is reset, so the finished event can fire again on the next run
		// with the same total.
		_numCompleteSequences = 0;

		for(int i = 0; i < AnimTargets.Count; i++)
		{
			AnimTargets[i].ResetToInitState();
		}
	}

	// execute animation clips
	public void AnimateBoard()
	{
		for(int i = 0; i < AnimTargets.Count; i++)
		{
			AnimTargets[i].Animate();
		}
	}

	public void OnAnimClipFinish()
	{
		_numCompleteSequences++;

		// Uses equality, so the event fires once per run. Extra finishes after that do nothing
		// until ResetBoard.
		if(_numCompleteSequences == _numTotalSequences)
		{
			StartCoroutine(AnimationFinished(0.5f));
		}
	}

	private IEnumerator AnimSequenceAdvance(float delay)
	{
		yield return new WaitForSeconds(delay);
		AnimateBoard();
	}

	private IEnumerator AnimationFinished(float delay)
	{
		yield return new WaitForSeconds(delay);
		BoardAnimationFinishedEvent.Invoke();
	}


	private void OnDestroy()
	{
		// Stops a pending finished-event coroutine and unregisters so targets no longer call back
		// into this board.
		StopAllCoroutines();
		
		for(int i = 0; i < AnimTargets.Count; i++)
		{
			AnimTargets[i].AnimationFinishedEvent.UnRegister(OnAnimClipFinish);
		}
	}
}
