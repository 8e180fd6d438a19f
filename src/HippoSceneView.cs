/*
 * Links level completion to a spawner of victory frogs and reports positions read from scene
 * transforms: lily pads in rotation, a jump-into-water point and the water level. On first enable
 * it caches the game view and subscribes to goal completion and to the spawner's load and trigger
 * events. Each loaded frog gets a configured HippoFrogCreature and stays hidden. Goal completion
 * makes the spawner trigger its frogs, and each frog is shown after its cascade delay and plays
 * its victory jump. Disabling cancels this object's tweens and drops the goal subscription.
 */
using UnityEngine;

/// <summary>
/// Manages hippo jumping events.
/// </summary>
public class HippoSceneView : MonoBehaviour
{
  [SerializeField] private Transform[] _lilyPadDestinations;
  [SerializeField] private Transform _jumpIntoWaterReference;
  [SerializeField] private Transform _waterLevelReference;
  private int _lilyPadIndex;
  private InGameView _myGameView;
  /// <summary>
  /// Cleared on disable, so a later enable runs the setup again.
  /// </summary>
  private bool _initialized = false;

  [SerializeField] private AnimalLocationSpawner _victorySpawner;

  protected void OnEnable()
  {
    if(!_initialized)
    {
      _initialized = true;
      _myGameView = BoardUtil.InGameView;
      registerForEvents();

      if(_victorySpawner != null)
      {
        _victorySpawner.AnimalLoaded.Register(onFrogLoaded);
        _victorySpawner.AnimalTriggered.Register(onFrogTriggered);
      }
    }
  }

  protected void OnDisable()
  {
    if(_initialized)
    {
      _initialized = false;
      LeanTween.cancel(gameObject);
      unregisterForEvents();
    }
  }

  public void registerForEvents() 
  {
    // If the view or either model is missing at that enable, goal completion is not observed until
    // a later enable succeeds.
    if(_myGameView != null && _myGameView.MyInGameModel != null && _myGameView.MyInGameModel.MyBoardModel != null)
    {
      _myGameView.MyInGameModel.GoalCompletedEvent.Register(onGoalsCompleted);
    }
  }

  public void unregisterForEvents() 
  {
    if(_myGameView != null && _myGameView.MyInGameModel != null && _myGameView.MyInGameModel.MyBoardModel != null)
    {
      _myGameView.MyInGameModel.GoalCompletedEvent.UnRegister(onGoalsCompleted);
    }
  }

  public Vector3 GetNextLilyPadDestination()
  {
    Vector3 destination = Vector3.zero;
    // The same rotation as the spawner's destination picker. It returns Vector3.zero when no pads
    // are set, and successive callers continue around the ring.
    if(_lilyPadDestinations != null && _lilyPadIndex >= 0 && _lilyPadIndex < _lilyPadDestinations.Length)
    {
      destination = _lilyPadDestinations[_lilyPadIndex].position;
      ++_lilyPadIndex;
      _lilyPadIndex %= _lilyPadDestinations.Length;
    }
    return destination;
  }

  public Vector3 GetJumpIntoWaterPosition()
  {
    Vector3 destination = Vector3.zero;
    if(_jumpIntoWaterReference != null)
    {
      destination = _jumpIntoWaterReference.position;
    }
    return destination;
  }

  public Vector3 GetWaterLevelPosition()
  {
    Vector3 destination = Vector3.zero;
    if(_waterLevelReference != null)
    {
      destination = _waterLevelReference.position;
    }
    return destination;
  }

  private void onGoalsCompleted() 
  {
    if(_victorySpawner != null)
    {
      _victorySpawner.TriggerToDestinations();
    }
  }

  private void onFrogLoaded(GameObject frogObject)
  {
    if(frogObject != null)
    {
      HippoFrogCreature hippoFrog = frogObject.GetComponent<HippoFrogCreature>();
      if(hippoFrog == null)
      {
        hippoFrog = frogObject.AddComponent<HippoFrogCreature>();
      }
      if(hippoFrog != null)
      {
        hippoFrog.LandingScale = GameConfig.instance.Board.FrogLandingScale;
        // Only the y of the water reference is used; it is 0 when the reference is unset.
        hippoFrog.WaterLevelY = GetWaterLevelPosition().y;
        hippoFrog.transform.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
        // The frog stays hidden until its delayed call in onFrogTriggered activates it.
        hippoFrog.gameObject.SetActive(false);
      }
    }
  }

  private void onFrogTriggered(GameObject frogObj, Transform destination, float delay)
  {
    if(frogObj != null)
    {
      // The delayed call is keyed to the frog, not to this view, so LeanTween.cancel in OnDisable
      // does not stop it.
      LeanTween.delayedCall(frogObj, delay, () => {
        frogObj.SetActive(true);
        float duration = GameConfig.instance.Board.FrogVictoryLandingSeconds;
        HippoFrogCreature frog = frogObj.GetComponent<HippoFrogCreature>();
        if(frog != null)
        {
          // Needs a non-null destination; the spawner passes null when it has no destinations.
          // Only the z of the jump-into-water point is passed on.
          frog.playVictorySequence(destination.position, duration, GetJumpIntoWaterPosition().z);
        }
      });
    }
  }
}
