/*
 * Stages a mama penguin and a set of victory penguins in a board scene and drives their animations
 * from game and world events. Awake hooks the victory spawner's load and trigger callbacks, starts
 * an asynchronous load of the mama prefab, and subscribes to board-start and hatch world events.
 * The mama appears only after both its load has finished and board start has fired, in either
 * order, coordinated through the spawnCalled flag. OnEnable and OnDisable attach the win and
 * out-of-moves handlers, and a win also sends the victory penguins sliding to their destinations
 * after a configured delay.
 */
using UnityEngine;

public class GoldSceneView : MonoBehaviour {

    [SerializeField] private Transform _eggDestination;
    [SerializeField] private Transform _mamaPosition;
    [SerializeField] private AnimalLocationSpawner _victorySpawner;
    private GameObject _mamaPenguin;
    private Animator _mamaAnimator;
    /// <summary>
    /// Set once board start has fired, so that a mama load finishing later still shows the mama
    /// immediately.
    /// </summary>
    private bool spawnCalled;
    private InGameView _myGameView;
    private string _celebrateParam = "Celebrate";
    private string _gameWonParam = "Win";
    private string _gameLostParam = "Lose";
    
    void Awake() {
        if (_victorySpawner != null) {
            _victorySpawner.AnimalTriggered.Register(onVictoryPenguinTriggered);
            _victorySpawner.AnimalLoaded.Register(onVictoryPenguinSpawned);
        }

        string mamaPrefabName = AnimalConfig.instance.GetAnimalPrefabName("penguin");
        if (mamaPrefabName != null) {
            AssetLoader.Spawn<BoardAnimalLoader>(gameObject, mamaPrefabName,
                                                     AnimalLoaded);
        }
        WorldEventManager.RegisterForEvent(WorldEventType.BOARD_START,
                                           SpawnMamaPenguin);
        WorldEventManager.RegisterForEvent(WorldEventType.PENGUIN_HATCHED,
                                           onPenguinHatched);
       // Cached here because OnEnable runs after Awake on the same object and reads it.
       _myGameView = BoardUtil.InGameView;
    }

    /// <summary>
    /// The handlers are attached only when the view, its model and its moves model all exist; if
    /// any is missing, neither the win nor the loss handler is hooked for this enable.
    /// </summary>
    void OnEnable() {
        if (_myGameView != null &&
            _myGameView.MyInGameModel != null &&
            _myGameView.MyInGameModel.MyMovesModel != null) {
            _myGameView.MyInGameModel.RegisterForGoalsCompletedEvent(onGameWon);
            _myGameView.MyInGameModel.MyMovesModel.RegisterForOutOfMovesEvent(onGameLost);
        }
    }

    void OnDisable() {
        LeanTween.cancel(gameObject);

        if (_myGameView != null &&
            _myGameView.MyInGameModel != null &&
            _myGameView.MyInGameModel.MyMovesModel != null) {
            _myGameView.MyInGameModel.UnregisterForGoalsCompletedEvent(onGameWon);
            _myGameView.MyInGameModel.MyMovesModel.UnregisterForOutOfMovesEvent(onGameLost);
        }
    }

    void OnDestroy() {
        LeanTween.cancel(gameObject);
        WorldEventManager.UnRegisterForEvent(WorldEventType.PENGUIN_HATCHED, onPenguinHatched);
        CancelInvoke();
    }

    private void onVictoryPenguinSpawned(GameObject penguinObj) {
        if (penguinObj != null) {
            Util.SetLayerAll(penguinObj, gameObject.layer);
        }
    }

    /// <summary>
    /// Turns the penguin to 180 degrees around Y, multiplies its current scale by the configured
    /// victory scale, and tweens it to the destination over the configured seconds while its
    /// celebrate trigger plays.
    /// </summary>
    private void onVictoryPenguinTriggered(GameObject penguinObj, Transform destination, float delay) {
        if (penguinObj != null && destination != null) {
            penguinObj.transform.rotation = Quaternion.Euler(0, 180, 0);
            penguinObj.transform.localScale = penguinObj.transform.localScale * GameConfig.instance.Board.PenguinVictoryScale;
            LeanTween.move(penguinObj, destination.position, GameConfig.instance.Board.PenguinVictorySeconds);
            Animator animator = penguinObj.GetComponentInChildren<Animator>();
            if (animator != null) {
                animator.SetTrigger(_celebrateParam);
            }
        }
    }

    /// <summary>
    /// Reached either from the board-start event or from AnimalLoaded. It unregisters itself so
    /// that later board starts do nothing. If the mama has not loaded yet, only the flag is set,
    /// and AnimalLoaded calls back here once it has. The mama then slides over 0.75 seconds from
    /// the offset chosen in AnimalLoaded to its mark.
    /// </summary>
    private void SpawnMamaPenguin(object param) {
        spawnCalled = true;
        WorldEventManager.UnRegisterForEvent(WorldEventType.BOARD_START, SpawnMamaPenguin);
        if (_mamaPenguin != null) {
            _mamaPenguin.SetActive(true);
            LeanTween.move(_mamaPenguin, _mamaPosition.position, 0.75f).setEase(LeanTweenType.easeOutSine);
        }
    }

    /// <summary>
    /// Load callback for the mama prefab. It puts the mama on the BoardBackground layer, hides it,
    /// parents it here, and places it 5 units along +x from its mark with the mark's rotation, so
    /// the later tween slides it in from the side.
    /// </summary>
    public void AnimalLoaded(GameObject animal) {
        if (animal != null) {
            Util.SetLayerAll(animal, LayerMask.NameToLayer("BoardBackground"));

            animal.SetActive(false);
            _mamaPenguin = animal;
            _mamaPenguin.transform.SetParent(transform);
            _mamaPenguin.transform.position = _mamaPosition.position + new Vector3(5, 0, 0);
            _mamaPenguin.transform.rotation = _mamaPosition.rotation;
            _mamaAnimator = _mamaPenguin.GetComponent<Animator>();

            if (spawnCalled) {
                SpawnMamaPenguin(null);
            }
        }
    }

    /// <summary>
    /// Returns Vector3.zero when no marker is assigned, so callers cannot tell a missing marker
    /// from one placed at the origin.
    /// </summary>
    public Vector3 GetEggDestination() {
        Vector3 destination = Vector3.zero;

        if (_eggDestination != null) {
            destination = _eggDestination.position;
        }

        return destination;
    }

    /// <summary>
    /// The sounds play even if the mama has not loaded; only the animation trigger depends on it.
    /// </summary>
    private void onPenguinHatched(object param) {
        if (_mamaAnimator != null) {
            _mamaAnimator.SetTrigger(_celebrateParam);
        }
        SoundManager.PlaySFX("mama_penguin_happy");
        SoundManager.PlaySFX("penguin_walk", 2.2f, gameObject);
    }

    private void onGameWon() {
        if (_mamaAnimator != null) {
            _mamaAnimator.SetTrigger(_gameWonParam);
        }
        // The mama's Win trigger fires at once; the victory penguins move only after
        // PenguinVictoryDelaySeconds.
        Util.Invoke(this, triggerWinPenguinsToDestination, GameConfig.instance.Board.PenguinVictoryDelaySeconds);
    }

    private void triggerWinPenguinsToDestination() {
        // Without a spawner, no penguin moves and the slide sound is skipped too.
        if (_victorySpawner != null) {
            _victorySpawner.TriggerToDestinations();
            SoundManager.PlaySFX("penguin_slide", 0.35f, null);
        }
    }
    
    private void onGameLost() {
        if (_mamaAnimator != null) {
            _mamaAnimator.SetTrigger(_gameLostParam);
        }
    }
}
