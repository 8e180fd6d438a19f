/*
 * Requests one animal per spawn point when enabled. Each loaded animal is placed at a spawn in the
 * order the loads finish, hidden, and announced through AnimalLoaded. TriggerToDestinations later
 * hands every loaded animal to AnimalTriggered with a destination taken in rotation and a start
 * delay that grows by a fixed step; listeners do the actual movement. Disabling cancels tweens on
 * this object, despawns what was spawned under it and empties the list, so the next enable starts
 * over.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls spawning / destroying of an array of animals. Points
/// to locators for spawn location and destinations.
/// </summary>
public class AnimalLocationSpawner : MonoBehaviour
{
  public readonly LANVANIAEvent<GameObject> AnimalLoaded = new LANVANIAEvent<GameObject>();
  public readonly LANVANIAEvent<GameObject, Transform, float> AnimalTriggered = new LANVANIAEvent<GameObject, Transform, float>();

  [SerializeField] private Transform[] _spawns;
  [SerializeField] private Transform[] _destinations;
  [SerializeField] private string _animalPrefabName;
  [SerializeField] private float _cascadeDelay;
  /// <summary>
  /// Survives across TriggerToDestinations calls and disables, so a later call continues the
  /// rotation instead of restarting at the first destination.
  /// </summary>
  private int _currentDestinationIndex;
  private readonly List<GameObject> _animals = new List<GameObject>();

  private void OnEnable()
  {
    string actualAnimalPrefabName = AnimalConfig.instance.GetAnimalPrefabName(_animalPrefabName);
    for(int i = 0; i < _spawns.Length; i++)
    {
      AssetLoader.Spawn<BoardAnimalLoader>(gameObject, 
        actualAnimalPrefabName, new AssetLoader.SpawnCB(animalLoaded));
    }
  }

  private void OnDisable()
  {
    LeanTween.cancel(gameObject);
    AssetLoader.DespawnAll(gameObject);
    _animals.Clear();
  }

  private void animalLoaded(GameObject animalObj)
  {
    if(animalObj != null)
    {
      // The slot follows arrival order, not request order: the third animal to finish loading
      // takes _spawns[2]. An animal past the last spawn keeps its loaded position.
      int index = _animals.Count;
      _animals.Add(animalObj);

      if(_spawns != null && index < _spawns.Length)
      {
        animalObj.transform.position = _spawns[index].position;
      }
      animalObj.SetActive(false);

      AnimalLoaded.Invoke(animalObj);
    }
  }

  private Transform getNextDestination()
  {
    Transform destination = null;
    if(_destinations != null && _currentDestinationIndex >= 0 && _currentDestinationIndex < _destinations.Length)
    {
      destination = _destinations[_currentDestinationIndex];
      ++_currentDestinationIndex;
      // With three destinations the index runs 0, 1, 2, then wraps to 0. With no destinations the
      // bounds check fails and listeners receive null.
      _currentDestinationIndex %= _destinations.Length;
    }
    return destination;
  }

  public void TriggerToDestinations()
  {
    // trigger all animals to their destinations, one at a time.
    float delay = 0;
    for(int i = 0; i < _animals.Count; i++)
    {
      Transform dest = getNextDestination();
      GameObject targetObj = _animals[i];

      AnimalTriggered.Invoke(targetObj, dest, delay);
      // Example: with _cascadeDelay 0.2 and three animals, the delays are 0, 0.2 and 0.4.
      delay += _cascadeDelay;
    }
  }
}
