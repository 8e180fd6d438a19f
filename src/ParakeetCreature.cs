/*
 * Drives one parakeet from a hidden board piece to a nest. Init registers for game events, finds
 * the Animator, scales the bird to its hidden size and deactivates it. RevealFromIce gets a nest
 * and a flight path from the active ParakeetSceneView and starts AnimateToNest. That coroutine
 * plays the path's animator state, grows the bird and pushes it apart from other flying birds, and
 * after ParakeetRevealSeconds tweens it toward the nest. Once the path clip's length has passed,
 * transitionToIdle snaps it to the nest. Event handlers then set animator parameters for defeat,
 * victory and reactions.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Path details for a Parakeet. Each path has a unique mecanim + animation name.
/// </summary>
public class ParakeetPath
{
	/// <summary>
	/// Animator state passed to Play to start this flight.
	/// </summary>
	public string Mecanim;
	/// <summary>
	/// Clip name looked up to learn how long the flight lasts.
	/// </summary>
	public string AnimationName;

	public ParakeetPath(string mecanim, string animationName)
	{
		Mecanim = mecanim;
		AnimationName = animationName;
	}
}

/// <summary>
/// Manages animations for a single parakeet.
/// </summary>
public class ParakeetCreature : SortedModel
{
	private const string _transitionAnim = "Transition";
	private const string _victoryParam = "IsVictorious";
	private const string _defeatParam = "IsDefeated";
	private const string _landedParam = "IsLanded";
	private const string _positiveReactParam = "PositiveReact";
	private const string _uninterruptableParam = "IsUninterruptable";

	/// <summary>
	/// 7/3 s, about 2.33 s, from reveal start to landing; the nest tween gets what is left after
	/// ParakeetRevealSeconds, e.g. 1.33 s when the reveal takes 1 s.
	/// </summary>
	private const float LANDING_SECONDS = 7.0f / 3.0f;

	/// <summary>
	/// GetCreatureRoute always picks the first entry for AllSame and cycles through all nine for
	/// Even.
	/// </summary>
	public static readonly ParakeetPath[] Paths = { new ParakeetPath("FlightPath1", "Path_01"),
		                                            new ParakeetPath("FlightPath2", "Path_02"),
		                                            new ParakeetPath("FlightPath3", "Path_03"), 
		                                            new ParakeetPath("FlightPath4", "Path_04"), 
		                                            new ParakeetPath("FlightPath5", "Path_05"),
		                                            new ParakeetPath("FlightPath6", "Path_06"),
		                                            new ParakeetPath("FlightPath7", "Path_07"),
		                                            new ParakeetPath("FlightPath8", "Path_08"),
		                                            new ParakeetPath("FlightPath9", "Path_09")};


	/// <summary>
	/// Found in children by Init; while it is null, Init, AnimateToNest and every event handler do
	/// nothing.
	/// </summary>
	private Animator MyAnimator;

	private Vector3 _initialZOffset = new Vector3(0,0,0);

	/// <summary>
	/// Set on reveal; gates the out-of-moves and moves-added reactions, and makes this bird count
	/// in other birds' separation offsets.
	/// </summary>
	public bool IsFreeFromBoard;
	public bool IsLanded;

	public int HiddenWidth;
	public int HiddenHeight;
	public int Id;

	private ParakeetSceneView sceneView;

	public void RevealFromIce()
	{
		gameObject.SetActive(true);
		IsFreeFromBoard = true;

		InGameView inGameView = BoardUtil.InGameView;
		GameObject boardScene = inGameView.SceneChooser.ActiveScene;
		sceneView = boardScene.GetComponent<ParakeetSceneView>();
		if(sceneView != null)
		{
			GameObject nest;
			// In fill-in-order mode nests are handed out by slot regardless of Id; otherwise the
			// nest registered under this Id is used.
			if(sceneView.FillPerchesInOrder && sceneView.CanClaimNest())
			{
				nest = sceneView.ClaimNextNest();
			}
			else
			{
				nest = sceneView.GetNest(Id);
				Assert.That(nest != null, "All birds should have a nest");
			}
			ParakeetPath path = sceneView.GetCreatureRoute(Id);

			StartCoroutine(AnimateToNest(nest, path));
			SoundManager.PlaySFX("parakeet_breakfree");
		}
	}

	public IEnumerator AnimateToNest(GameObject nest, ParakeetPath path)
	{
		if (MyAnimator != null)
		{
			float revealSeconds = GameConfig.instance.Board.ParakeetRevealSeconds;
			transform.rotation = Quaternion.identity;
			Vector3 _creatureHalfHeight = new Vector3(0, 0.5f * GameConfig.instance.Board.ParakeetFinalScale, 0);
			// Lowers the bird by half its final scale, e.g. 1 unit when ParakeetFinalScale is 2.
			transform.position = transform.position - _creatureHalfHeight;
			createRevealParticles();
			// Plays the path's animator state and returns its clip length, or 0 when the path or
			// clip is missing; the waits below add up to this total.
			float totalAnimDuration = RouteToDestination(path);
			SetSortingLayer("Foreground", 0);
			startInitialScaling();
			separateFromOtherRevealedCreatures();
			
			yield return new WaitForSeconds(revealSeconds);

			// The reveal wait has already used revealSeconds, so both the nest tween duration and
			// the remaining wait subtract it.
			startTweeningToNest(nest, LANDING_SECONDS-revealSeconds);
			yield return new WaitForSeconds(totalAnimDuration-revealSeconds);

			yield return null; // yield one frame so the creature renders at the end of the tween
			transitionToIdle(nest);
		}
	}

	private void startInitialScaling()
	{
		int maxHidden;
		// The target scale is the larger hidden dimension, with 3 used when both are under 3: 2x1
		// grows to 3, 4x2 to 4.
		if (HiddenWidth < 3 && HiddenHeight < 3)
		{
			maxHidden = 3;
		}
		else
		{
			maxHidden = Mathf.Max(HiddenWidth, HiddenHeight);
		}
		LeanTween.scale(gameObject, Vector3.one * maxHidden, GameConfig.instance.Board.ParakeetInitialScaleSeconds).setEase(LeanTweenType.easeInOutQuad);
	}

	private void separateFromOtherRevealedCreatures()
	{
		if(sceneView != null)
		{
			// The push depends on nearby birds still in flight at this moment, so it is computed
			// once when the reveal starts.
			Vector3 finalPosition = transform.position + sceneView.CalculateSeparationOffset(this);

			LeanTween.move(gameObject, finalPosition, GameConfig.instance.Board.ParakeetRevealSeconds).setEase(LeanTweenType.easeOutQuad);
		}
	}

	/// <summary>
	/// This essentially copies what LeanTween.move() does, but because we're manually changing the position before
	/// we finish the tween we can't use that function again without specifying a trajectory for the tween that
	/// is off screen. Commenting this function out causes the parakeets to create tweens along a straight line from
	/// their position to the final destination, bypassing the route specified in the mecanim.
	/// </summary>
	private void startTweeningToNest(GameObject nest, float duration)
	{
		Vector3 finalChildOffset = new Vector3(0, GameConfig.instance.Board.ParakeetFinalScale * 3.1f, 0);

		// With _initialZOffset at its initial zero, the target works out to the nest position
		// lowered by 3.1 times the final scale: a final scale of 1 and a nest at (2,5,0) give
		// (2,1.9,0).
		Vector3 nestPosition = nest.transform.position - (gameObject.transform.position - _initialZOffset);
		Vector3 offset = nestPosition - finalChildOffset;

		LeanTween.move(gameObject, gameObject.transform.position + offset, duration).setOnComplete(() =>
		{
			SoundManager.PlaySFX("parakeet_land", 0.25f);
			// remove the offset only after the creature has landed
			gameObject.transform.position = gameObject.transform.position - _initialZOffset;
		});

		// Random.value minus 0.5 spans ±0.5, so a range of 30 gives a yaw between -15 and 15
		// degrees.
		float desiredYRot = (UnityEngine.Random.value - .5f) * GameConfig.instance.Board.ParakeetLandingRotationRange;
		LeanTween.rotateY(gameObject, desiredYRot, duration);

		float maxScale = GameConfig.instance.Board.ParakeetFinalScale;
		Vector3 desiredMaxHidden = new Vector3(maxScale, maxScale, maxScale);
		LeanTween.scale(gameObject, desiredMaxHidden, duration);
		SoundManager.PlaySFX("parakeet_fly");
	}

	private void transitionToIdle(GameObject nest)
	{
		if (MyAnimator != null)
		{
			// Landed birds react to block breaks and are left out of other birds' separation
			// offsets.
			IsLanded = true;
			MyAnimator.SetBool(_landedParam, true);
			if (nest != null)
			{
				transform.position = nest.transform.position;
				MyAnimator.Play(_transitionAnim);
			}
		}
	}

	public float RouteToDestination(ParakeetPath path)
	{
		float transitionTime = 0f;
		if (path != null && MyAnimator != null)
		{
			MyAnimator.Play(path.Mecanim);
			transitionTime = getDuration(path.AnimationName);
		}
		return transitionTime;
	}

	private float getDuration(string animationName)
	{
		float time = 0f;
		if (MyAnimator != null)
		{
			AnimationClip[] allClips = MyAnimator.runtimeAnimatorController.animationClips;
			foreach(AnimationClip ac in allClips)
			{
				// Keeps scanning, so the last clip with a matching name sets the length.
				if(ac.name == animationName)
				{
					time = ac.length;
				}
			}
		}
		return time;
	}

	public void Init(int width, int height, int id)
	{
		registerForEvents();
		// Looked up only once, so repeated Init calls reuse it.
		if (MyAnimator == null)
		{
			MyAnimator = gameObject.GetComponentInChildren<Animator>();
		}

		if (MyAnimator != null)
		{
			Id = id;
			gameObject.SetActive(true);
			HiddenWidth = width;
			HiddenHeight = height;
			int maxSize = Mathf.Max(width, height);
			// Starts at the larger of width and height; startInitialScaling grows it from here
			// during the reveal.
			transform.localScale = new Vector3(maxSize, maxSize, maxSize);
			SetSortingLayer("GamePieceLast", 0);
			gameObject.SetActive(false);
		}
	}

	private void createRevealParticles()
	{
		Vector3 position = transform.position + new Vector3(0, 0, -5);
		ParticleManager.instance.CreateEffect(ParticleManager.instance.BirdRevealEffect, position, new Quaternion());
	}

	private void OnDestroy()
	{
		// Stops AnimateToNest so no step runs on a destroyed bird.
		StopAllCoroutines();
		unregisterForEvents();
		LeanTween.cancel(gameObject);
	}

	private void registerForEvents()
	{
		InGameView inGameView = BoardUtil.InGameView;
		BoardView boardView = BoardUtil.BoardView;
		if (boardView != null && inGameView != null)
		{
			InGameModel model = inGameView.MyInGameModel;
			if (model != null)
			{
				if (model.MyMovesModel != null)
				{
					model.MyMovesModel.OutOfMovesEvent.Register(onOutOfMoves);
					model.MyMovesModel.MovesAddedEvent.Register(onMovesAdded);
				}
				model.GoalCompletedEvent.Register(onGoalsCompleted);
			}

			BoardModel boardModel = boardView.MyBoardModel;
			if (boardModel != null)
			{
				boardModel.RegisterForBlockBreakEvent(onBlockBreak);
			}
		}
	}

	private void unregisterForEvents()
	{
		BoardModel boardModel = BoardUtil.BoardModel;
		InGameModel inGameModel = BoardUtil.InGameModel;
		if (inGameModel != null)
		{
			if (inGameModel.MyMovesModel != null)
			{
				inGameModel.MyMovesModel.OutOfMovesEvent.UnRegister(onOutOfMoves);
				inGameModel.MyMovesModel.MovesAddedEvent.UnRegister(onMovesAdded);
			}
			inGameModel.GoalCompletedEvent.UnRegister(onGoalsCompleted);
		}
		if (boardModel != null)
		{
			boardModel.UnregisterForBlockBreakEvent(onBlockBreak);
		}
	}

	private void onOutOfMoves()
	{
		// Ignored until the bird is revealed.
		if (MyAnimator != null && IsFreeFromBoard)
		{
			MyAnimator.SetBool(_defeatParam, true);
		}
	}

	private void onMovesAdded()
	{
		if (MyAnimator != null && IsFreeFromBoard)
		{
			MyAnimator.SetBool(_defeatParam, false);
			MyAnimator.SetBool(_uninterruptableParam, false);
			MyAnimator.SetTrigger(_positiveReactParam);
		}
	}

	private void onGoalsCompleted()
	{
		if (MyAnimator != null)
		{
			MyAnimator.SetBool(_victoryParam, true);
		}
	}

	/// <summary>
	/// The signature matches the board's block-break event; its arguments are ignored and only
	/// landed birds react.
	/// </summary>
	private void onBlockBreak(TileModel tm, BlockModel bm, bool ignoreEffect = false, float delay = 0f)
	{
		if (IsLanded && MyAnimator != null)
		{
			MyAnimator.SetTrigger(_positiveReactParam);
		}
	}
}
