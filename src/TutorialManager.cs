using UnityEngine;

/// <summary>
/// Plays the tutorials. A tutorial is a menu (Menus/NAME) whose FTUEObject steps through it: each
/// step names the next, and the last one ends the tutorial. One tutorial plays at a time; another
/// asked for meanwhile waits until it ends.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	private const string METER_FILLED_TUTORIAL = "MeterFilledTutorial";
	private const string SPEECH_BUBBLE_TUTORIAL = "GameIntro-PlayButton";
	private const string SAFARI_OUTRO_TUTORIAL = "GameIntro-19";
	private const string SAFARI_FAVORITE_TUTORIAL = "GameIntro-20";
	private const string DEFAULT_ANIMAL = "animalLion";
	private const float END_FADE_SECONDS = 0.25f;

	public static TutorialManager instance { get; private set; }

	// Lights the animal of a talking panel; optional.
	public GameObject FTUELightRigPrefab;

	public GameObject CurrentlyPlaying { get; private set; }
	public GameObject FTUEAnimal { get; private set; }
	public BoardModel MyBoardModel { get; set; }
	public ForegroundManipulator MyForegroundManipulator { get; set; }

	private FTUEObject _currentStep;
	private bool _ending;
	private string _nextTutorial;
	private bool _nextHasPlayed;
	private bool _animalLoading;
	private GameObject _lightRig;

	#region Queries

	public static bool IsPlayingTutorial()
	{
		return instance != null && instance.CurrentlyPlaying != null;
	}

	/// <summary>
	/// Hint tutorials ("FirstHint"...) only point at a move and don't hold up play.
	/// </summary>
	public static bool IsHintTutorial(string tutorialName)
	{
		return tutorialName.Contains("Hint");
	}

	public static bool IsPlayingHintTutorial()
	{
		return IsPlayingTutorial() && IsHintTutorial(instance.CurrentlyPlaying.name);
	}

	public static bool IsPlayingMeterFilledTutorial()
	{
		return isPlaying(METER_FILLED_TUTORIAL);
	}

	/// <summary>
	/// The play-button tutorial speaks through a bubble over the map animal.
	/// </summary>
	public static bool IsPlayingSpeechBubbleTutorial()
	{
		return isPlaying(SPEECH_BUBBLE_TUTORIAL);
	}

	/// <summary>
	/// The park tutorial's outro; favoriteStep asks for its last step only, where the player picks
	/// a favourite animal.
	/// </summary>
	public static bool IsPlayingSafariOutro(bool favoriteStep)
	{
		return isPlaying(SAFARI_FAVORITE_TUTORIAL) || (!favoriteStep && isPlaying(SAFARI_OUTRO_TUTORIAL));
	}

	private static bool isPlaying(string tutorialName)
	{
		return IsPlayingTutorial() && instance.CurrentlyPlaying.name == tutorialName;
	}

	public bool IsAnimalLoading()
	{
		return _animalLoading;
	}

	#endregion

	#region Lifecycle

	private void Awake()
	{
		instance = this;
		MenuManager.MenuKilledEvent.Register(onMenuKilled);
	}

	private void OnDestroy()
	{
		MenuManager.MenuKilledEvent.UnRegister(onMenuKilled);
		if (instance == this)
		{
			instance = null;
		}
	}

	#endregion

	#region Playing

	/// <summary>
	/// hasPlayed: the level was played before, so its steps can be skipped at once. With
	/// replaceCurrent a tutorial already playing is removed; without, the new one waits for it.
	/// </summary>
	public void PlayTutorial(string tutorialName, bool hasPlayed = false, bool replaceCurrent = false)
	{
		if (IsPlayingTutorial() && !replaceCurrent)
		{
			PlayNextTutorial(tutorialName, hasPlayed);
			return;
		}

		RemoveCurrentTutorial();
		Log.Info(typeof(TutorialManager), "Playing tutorial " + tutorialName);
		showStep(tutorialName, hasPlayed);

		// The board plays while its tutorial shows: the tutorial's steps limit what may be moved.
		if (GameManager.State == GameState.BOARD && BoardStartupManager.GetState() == BoardStartupManager.BoardStartupState.SHOW_TUTORIAL)
		{
			BoardStartupManager.AdvanceState();
		}
	}

	/// <summary>
	/// Plays the tutorial once the current one ends, or now when none plays.
	/// </summary>
	public void PlayNextTutorial(string tutorialName, bool hasPlayed)
	{
		if (IsPlayingTutorial())
		{
			_nextTutorial = tutorialName;
			_nextHasPlayed = hasPlayed;
		}
		else
		{
			PlayTutorial(tutorialName, hasPlayed, true);
		}
	}

	/// <summary>
	/// Ends the playing tutorial, fading it out or at once; one waiting plays after it.
	/// CurrentlyPlaying stays set until it is gone.
	/// </summary>
	public void EndCurrentTutorial(bool fade = false)
	{
		if (IsPlayingTutorial() && !_ending)
		{
			float fadeTime = fade ? END_FADE_SECONDS : 0f;
			_ending = true;
			if (_currentStep != null)
			{
				_currentStep.ContinueEvent.UnRegister(onContinue);
				_currentStep.MoveItemToForegroundEvent.UnRegister(ForceMoveItemToForeground);
				_currentStep.TutorialEnded(fadeTime);
			}
			if (MyForegroundManipulator != null)
			{
				MyForegroundManipulator.RestoreAllItemsToOriginalHierarchy();
			}
			MenuManager.PopMenu(CurrentlyPlaying, fadeTime);
		}
	}

	/// <summary>
	/// Ends the playing tutorial at once, and drops any waiting one.
	/// </summary>
	public void RemoveCurrentTutorial()
	{
		_nextTutorial = null;
		EndCurrentTutorial(false);
	}

	/// <summary>
	/// Moves a park tutorial on to its next step once the player has done what it asked.
	/// hideCurrent hides the current step at once while the delay runs.
	/// </summary>
	public void ContinueSafariTutorial(float delay = 0f, bool hideCurrent = false)
	{
		if (hideCurrent && CurrentlyPlaying != null)
		{
			CanvasGroup group = CurrentlyPlaying.GetComponent<CanvasGroup>();
			if (group != null)
			{
				group.alpha = 0f;
			}
		}
		continueAfter(delay);
	}

	public void ContinueClanTutorial(float delay = 0f)
	{
		continueAfter(delay);
	}

	public void ForceMoveItemToForeground(ForegroundManipulator.MoveableTutorialItem item)
	{
		if (MyForegroundManipulator != null)
		{
			MyForegroundManipulator.MoveToForegroundCanvas(item);
		}
	}

	private void continueAfter(float delay)
	{
		FTUEObject step = _currentStep;
		LeanTween.delayedCall(gameObject, delay, () =>
		{
			// Only if that step still shows.
			if (step != null && step == _currentStep)
			{
				step.OnNext();
			}
		});
	}

	private void showStep(string tutorialName, bool skippable)
	{
		_ending = false;
		_currentStep = null;
		CurrentlyPlaying = MenuManager.PushMenu(tutorialName);
		if (CurrentlyPlaying == null)
		{
			// Nothing to show: the tutorial counts as seen, and those waiting on its menu go on.
			Log.Warning(typeof(TutorialManager), "Tutorial " + tutorialName + " could not be shown.");
			MenuManager.MenuKilledEvent.Invoke(tutorialName);
			finish(tutorialName);
			return;
		}

		_currentStep = CurrentlyPlaying.GetComponent<FTUEObject>();
		if (_currentStep != null)
		{
			_currentStep.Skippable |= skippable;
			_currentStep.ContinueEvent.Register(onContinue);
			_currentStep.MoveItemToForegroundEvent.Register(ForceMoveItemToForeground);
		}
		WorldEventManager.TriggerEvent(WorldEventType.TUTORIAL_PLAYED, tutorialName);
	}

	/// <summary>
	/// A step is done: the next one takes its place, or the tutorial ends after the last.
	/// </summary>
	private void onContinue(string nextTutorial, bool skippable)
	{
		if (nextTutorial == null)
		{
			EndCurrentTutorial(true);
		}
		else
		{
			_currentStep.ContinueEvent.UnRegister(onContinue);
			_currentStep.MoveItemToForegroundEvent.UnRegister(ForceMoveItemToForeground);
			MenuManager.PopMenu(CurrentlyPlaying, 0f);
			showStep(nextTutorial, skippable);
		}
	}

	private void onMenuKilled(string menuName)
	{
		if (_ending && CurrentlyPlaying != null && CurrentlyPlaying.name == menuName)
		{
			finish(menuName);
		}
	}

	private void finish(string tutorialName)
	{
		_ending = false;
		_currentStep = null;
		CurrentlyPlaying = null;
		WorldEventManager.TriggerEvent(WorldEventType.TUTORIAL_DISMISSED, tutorialName);

		if (_nextTutorial != null)
		{
			string next = _nextTutorial;
			_nextTutorial = null;
			PlayTutorial(next, _nextHasPlayed, true);
		}
	}

	#endregion

	#region Tutorial animal

	/// <summary>
	/// Places the favourite animal (or the named one, when useOverride) at the panel's locator.
	/// </summary>
	public void SpawnFTUEAnimal(Transform locator, string animalOverride, bool useOverride)
	{
		HideFTUEAnimal();
		string animalName = useOverride ? animalOverride : PlayerState.GetFavoriteCreature();
		AnimalData animal = AnimalConfig.instance.GetAnimal(string.IsNullOrEmpty(animalName) ? DEFAULT_ANIMAL : animalName);
		if (animal != null)
		{
			_animalLoading = true;
			AssetLoader.Spawn<AssetLoader>(locator.gameObject, animal.PrefabName, onAnimalLoaded);
		}
	}

	public void HideFTUEAnimal()
	{
		if (FTUEAnimal != null)
		{
			Destroy(FTUEAnimal);
			FTUEAnimal = null;
		}
		if (_lightRig != null)
		{
			Destroy(_lightRig);
			_lightRig = null;
		}
	}

	public void InstantiateFTUELightRig(Transform locator)
	{
		if (FTUELightRigPrefab != null && _lightRig == null)
		{
			_lightRig = Instantiate(FTUELightRigPrefab, locator);
		}
	}

	private void onAnimalLoaded(GameObject animal)
	{
		_animalLoading = false;
		FTUEAnimal = animal;
	}

	#endregion

	#region World map tutorial nodes

	public void OnWFTUEAdvance()
	{
		FTUENode node = FindObjectOfType<FTUENode>();
		if (node != null)
		{
			node.OnTutorialAdvance();
		}
	}

	/// <summary>
	/// DrawWFTUE leaves the menu hidden: with auto the node's Update shows it again, otherwise it
	/// shows at once.
	/// </summary>
	public void OnRedrawWFTUE(bool auto)
	{
		FTUENode node = FindObjectOfType<FTUENode>();
		if (node != null)
		{
			node.DrawWFTUE();
			if (auto)
			{
				node.MenuState = FTUENode.WFTUEMenuState.CAN_SHOW;
			}
			else if (node.WFTUEMenu != null)
			{
				node.WFTUEMenu.gameObject.SetActive(true);
			}
		}
	}

	public void ForceQuitWFTUE()
	{
		FTUENode node = FindObjectOfType<FTUENode>();
		if (node != null && node.WFTUEMenu != null)
		{
			MenuManager.PopMenu(node.WFTUEMenu.gameObject, 0f);
		}
		DeactivateWFTUENodeOld();
		CameraManager.Lock(false);
	}

	/// <summary>
	/// Turns off the node whose steps have all been shown.
	/// </summary>
	public void DeactivateWFTUENodeOld()
	{
		FTUENode node = FindObjectOfType<FTUENode>();
		if (node != null)
		{
			node.gameObject.SetActive(false);
		}
	}

	#endregion
}
