/*
 * Drives the penguin scenery around the board. Awake starts loading the mama penguin prefab and
 * subscribes to the board start, hatching and move-purchase world events, plus the victory spawner
 * callbacks. The board may start before the prefab loads, so spawnCalled records the start and
 * AnimalLoaded slides the penguin in late. Win and loss hooks on the in-game model are added in
 * OnEnable and removed in OnDisable. A win plays the mama animation, then after a configured delay
 * sends the victory penguins to their destinations.
 */
using UnityEngine;

public class PenguinSceneView : MonoBehaviour
{
	[SerializeField] private Transform _eggDestination;
	[SerializeField] private Transform _mamaPosition;

	[SerializeField] private AnimalLocationSpawner _victorySpawner;

	private GameObject _mamaPenguin;
	private Animator _mamaAnimator;
	/// <summary>
	/// Set when BOARD_START fires, so AnimalLoaded still shows the mama if the prefab arrives
	/// afterwards.
	/// </summary>
	private bool spawnCalled = false;

	private string _celebrateParam = "Celebrate";
	private string _gameWonParam = "Win";
	private string _gameLostParam = "Lose";

	private InGameView _myGameView = null;

	private void Awake()
	{	if (_victorySpawner != null)
		{
			_victorySpawner.AnimalTriggered.Register(onVictoryPenguinTriggered);
			_victorySpawner.AnimalLoaded.Register(onVictoryPenguinSpawned);
		}

		string penguinPrefabName = AnimalConfig.instance.GetAnimalPrefabName("penguin");
		if (penguinPrefabName != null)
		{
			AssetLoader.Spawn<BoardAnimalLoader>(gameObject, penguinPrefabName, AnimalLoaded);
		}

		WorldEventManager.RegisterForEvent(WorldEventType.BOARD_START, SpawnMamaPenguin);
		WorldEventManager.RegisterForEvent(WorldEventType.PENGUIN_HATCHED, onPenguinHatched);
		WorldEventManager.RegisterForEvent(WorldEventType.MOVES_PURCHASED, onMovesPurchased);

		// Cached here because Unity runs Awake before OnEnable. If no in-game view exists yet, no
		// win or loss hooks are registered.
		_myGameView = BoardUtil.InGameView;
	}

	private void OnEnable()
	{
		if (_myGameView != null && _myGameView.MyInGameModel != null && _myGameView.MyInGameModel.MyMovesModel != null)
		{
			_myGameView.MyInGameModel.GoalCompletedEvent.Register(onGameWon);
			_myGameView.MyInGameModel.MyMovesModel.OutOfMovesEvent.Register(onGameLost);
		}
		
	}

	private void OnDisable()
	{
		// Cancels tweens registered on this object itself.
		LeanTween.cancel(gameObject);

		if (_myGameView != null && _myGameView.MyInGameModel != null && _myGameView.MyInGameModel.MyMovesModel != null)
		{
			_myGameView.MyInGameModel.GoalCompletedEvent.UnRegister(onGameWon);
			_myGameView.MyInGameModel.MyMovesModel.OutOfMovesEvent.UnRegister(onGameLost);
		}

		//Should only be unregistered from event manager when in game view is inactive(tranistions to different level)
		WorldEventManager.UnRegisterForEvent(WorldEventType.PENGUIN_HATCHED, onPenguinHatched);
		WorldEventManager.UnRegisterForEvent(WorldEventType.MOVES_PURCHASED, onMovesPurchased);
	}

	private void OnDestroy()
	{
		LeanTween.cancel(gameObject);
		// Cancels MonoBehaviour Invoke calls still pending on this component.
		CancelInvoke();
	}

	private void onVictoryPenguinSpawned(GameObject penguinObj)
	{
		if (penguinObj != null)
		{
			// Matches the victory penguin's layer to this view's layer.
			Util.SetLayerAll(penguinObj, gameObject.layer);
		}
	}

	private void onVictoryPenguinTriggered(GameObject penguinObj, Transform destination, float delay)
	{
		if (penguinObj != null && destination != null)
		{
			// The delayed call is tied to the penguin object, so cancelling that object's tweens
			// also drops this callback.
			LeanTween.delayedCall(penguinObj, delay, () =>
			{
				penguinObj.SetActive(true);
				penguinObj.transform.rotation = Quaternion.Euler(0, 180, 0);
				// Scales relative to the current scale. For example, scale 1 with a factor of 1.5
				// becomes 1.5.
				penguinObj.transform.localScale = penguinObj.transform.localScale * GameConfig.instance.Board.PenguinVictoryScale;
				LeanTween.move(penguinObj, destination.position, GameConfig.instance.Board.PenguinVictorySeconds);

				Animator win = penguinObj.GetComponentInChildren<Animator>();
				if (win != null)
				{
					win.SetTrigger(_celebrateParam);
				}
			});
			
		}
	}

	private void SpawnMamaPenguin(object param)
	{
		spawnCalled = true;
		// Unregisters after the first board start so the slide-in runs once. OnDisable does not
		// touch this registration.
		WorldEventManager.UnRegisterForEvent(WorldEventType.BOARD_START, SpawnMamaPenguin);
		// If the prefab has not loaded yet, only spawnCalled is set and AnimalLoaded completes the
		// spawn.
		if (_mamaPenguin != null)
		{
			_mamaPenguin.SetActive(true);
			// Slides from the start point set in AnimalLoaded to the mama position over 0.75
			// seconds.
			LeanTween.move(_mamaPenguin, _mamaPosition.position, 0.75f).setEase(LeanTweenType.easeOutSine);
		}
	}

	public void AnimalLoaded(GameObject animal)
	{
		if(animal != null)
		{
			// Kept hidden, and placed 5 units along x from the target position, until the board
			// starts.
			Util.SetLayerAll(animal, LayerMask.NameToLayer("BoardBackground"));
			animal.SetActive(false);
			_mamaPenguin = animal;
			_mamaPenguin.transform.SetParent(transform);
			_mamaPenguin.transform.position = _mamaPosition.position + new Vector3(5.0f, 0.0f, 0.0f);
			_mamaPenguin.transform.rotation = _mamaPosition.rotation;

			_mamaAnimator = _mamaPenguin.GetComponent<Animator>();

			// Covers the case where BOARD_START fired before the asset finished loading.
			if(spawnCalled)
			{
				SpawnMamaPenguin(null);
			}
		}
	}

	public Vector3 GetEggDestination()
	{
		// Returns the zero vector when no egg destination is assigned.
		Vector3 pos = Vector3.zero;
		if (_eggDestination != null)
		{
			pos = _eggDestination.position;
		}
		return pos;
	}

	private void onPenguinHatched(object param)
	{
		if (_mamaAnimator != null)
		{
			_mamaAnimator.SetTrigger(_celebrateParam);
		}


		SoundManager.PlaySFX("mama_penguin_happy");
		SoundManager.PlaySFX("penguin_walk", 2.2f, gameObject);
	}

	private void onMovesPurchased(object param)
	{
		if (_mamaAnimator != null)
		{
			_mamaAnimator.Play("PlayOnAnim");
		}
		SoundManager.PlaySFX("mama_penguin_happy");
	}

	private void onGameWon()
	{
		if (_mamaAnimator != null)
		{
			_mamaAnimator.SetTrigger(_gameWonParam);
		}

		// Schedules the victory slide on this component after the configured delay.
		Util.Invoke(this, triggerWinPenguinsToDestination, GameConfig.instance.Board.PenguinVictoryDelaySeconds);
	}

	private void triggerWinPenguinsToDestination()
	{
		// Without a victory spawner there is neither slide nor sound.
		if (_victorySpawner != null)
		{
			_victorySpawner.TriggerToDestinations();
			SoundManager.PlaySFX("penguin_slide", 0.35f, null);
		}
	}

	private void onGameLost()
	{
		if (_mamaAnimator != null)
		{
			_mamaAnimator.SetTrigger(_gameLostParam);
		}
	}
}
