/*
 * Runs the content event map screen. On start it registers itself as the instance, loads the first
 * configured world as the event park, hides the normal world and fits the camera's field of view
 * to the orientation. Level nodes register through AddLevelNode, and the favorite creature is
 * spawned beside the node for the event's progress, then moved when a world-state change shows new
 * progress. Destroying the menu loads the map park back and removes the spawned animal.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContentEventMenuController : MonoBehaviour 
{
	public static ContentEventMenuController instance;
	
	public Camera EventCam;

	private SafariData _parkEntry;
	private List<LevelNode> _levelNodes;

	//animal rep stuff
	private GameObject _mapAnimal;
	private AnimalController _animalController;
	private ContentEventPlayerController _playerController;

	private ContentEvent _contentEvent;
	private int _currentLevel;

	private void Start()
	{
		// The static instance lets other code, such as the content event badge, find the open
		// menu.
		instance = this;

		_levelNodes = new List<LevelNode>();

		_contentEvent = ServiceManager.SocialEventsManager.GetActiveEvent<ContentEvent>();
		
		WorldEventManager.RegisterForEvent(WorldEventType.WORLD_STATE_CHANGED, onWorldStateChanged);

		SoundManager.PlaySFX("popup_open");
		SoundManager.PlaySafariMusic();
		if(SafariConfig.instance != null && SafariConfig.instance.WorldList != null && SafariConfig.instance.WorldList.Count > 0)
		{
			LoadPark(SafariConfig.instance.WorldList[0]);
		}
		
		CameraEffects.ShowWorld(false);	

		if(DeviceManager.instance != null)
		{
			DeviceManager.instance.DeviceOrientationChangedEvent.Register(OnOrientationChange);
			// Applied once now, so the field of view is right before any orientation change
			// arrives.
			OnOrientationChange (DeviceManager.instance.IsOnPortrait());
		}
	}
	

	public void LoadAnimal()
	{
		string animalName = PlayerState.GetFavoriteCreature();
		// Once the animal exists, further calls do nothing.
		if(_mapAnimal == null && !string.IsNullOrEmpty(animalName))
		{
			AnimalData animal = AnimalConfig.instance.GetAnimal(animalName);
			if(animal != null && !string.IsNullOrEmpty(animal.PrefabName))
			{
				AssetLoader.Spawn<AssetLoader>(gameObject, animal.PrefabName, (animObj) => 
				{
					// The spawn finishes later, so the menu may already be destroyed; Unity's
					// destroyed-object check on this drops the result in that case.
					if(animObj != null && this != null)
					{
						_mapAnimal = animObj;
						
						_playerController = _mapAnimal.AddComponent<ContentEventPlayerController>();
						_animalController = _mapAnimal.GetComponent<AnimalController>();

						_playerController.PlayerAnimal = _animalController;

						Util.SetLayerAll(_mapAnimal, LayerMask.NameToLayer("World"));
						
						if(_animalController != null)
						{
							_animalController.Init(animalName, false, null, 0.1F, false, false);

							if(_contentEvent != null)
							{
								// Recording progress here stops UpdateMapProgress from moving the
								// animal until progress changes again.
								_currentLevel = _contentEvent.Progress;
							}
							
							LevelNode node = getCurrentLevelNode();
							if(node != null)
							{
								_animalController.transform.position = node.transform.position + new Vector3(1.5f, 0f, 0f);
							}
						}
					}
				});//load Animal reference
			}
		}
	}

	public void DebugUpdateLevelNodes()
	{
		if(_levelNodes != null)
		{
			for(int i=0; i < _levelNodes.Count; i++)
			{
				if(_levelNodes[i] != null)
				{
					_levelNodes[i].UpdateState();
				}
			}
		}
	}

	private LevelNode getCurrentLevelNode()
	{
		LevelNode node = null;

		// Progress is 1-based: progress 2 with five nodes picks _levelNodes[1], while 0 or
		// anything above the node count gives null.
		if(_levelNodes != null && _contentEvent != null && _contentEvent.Progress > 0 && _contentEvent.Progress <= _levelNodes.Count)
		{
			node = _levelNodes[_contentEvent.Progress - 1];
		}

		return node;
	}
	
	public void LoadPark(SafariData entry)
	{
		// Passing the park already loaded is skipped, so it is not unloaded and loaded again.
		if(entry != null && entry != _parkEntry)
		{
			_parkEntry = entry;
			MenuManager.PopMenu("SafariDetailPopup");

			SafariManager.UnloadPark(SafariParkLoadType.SAFARI_PARK);
			SafariManager.LoadPark(_parkEntry, SafariParkLoadType.CONTENT_EVENT);
			EventCam.transform.position = SafariManager.GetCameraNode(entry.Name).pos;
			EventCam.transform.rotation = SafariManager.GetCameraNode(entry.Name).rot;
		}
	}
	
	public void CloseButtonPressed()
	{
		SoundManager.PlaySFX("popup_close");
		CameraEffects.ShowWorld(true);	
		SoundManager.PlayWorldMusic();
		GameManager.State = GameState.WORLD;
		GameManager.HUDState = HUDState.ALL;

		MenuManager.PopMenu("ContentEventMenu");
	}

	private void OnOrientationChange(bool portrait)
	{
		if(EventCam != null)
		{
			if(portrait)
			{
				// Config holds separate portrait and landscape values, which MayaToUnityFOV
				// converts before they are used.
				EventCam.fieldOfView = CameraManager.MayaToUnityFOV(GameConfig.instance.Cam.FOVSafariPortrait);
			}
			else
			{
				EventCam.fieldOfView = CameraManager.MayaToUnityFOV(GameConfig.instance.Cam.FOVSafariLandscape);
			}
		}
	}

	public void AddLevelNode(LevelNode node)
	{
		if(_levelNodes != null)
		{	
			_levelNodes.Add(node);
		}
	}
	
	private void onWorldStateChanged(object param = null)
	{
		UpdateMapProgress();
	}

	public void UpdateMapProgress()
	{
		// Progress changes move the animal only while the game is in the content event state.
		if(GameManager.State == GameState.CONTENT_EVENT)
		{
			if(_playerController != null && _contentEvent != null && _currentLevel != _contentEvent.Progress)
			{
				_currentLevel = _contentEvent.Progress;
				_playerController.UpdatePosition(getCurrentLevelNode());				
 			}
		}
	}
	
	private void OnDestroy()
	{
		instance = null;
		_levelNodes.Clear();
		_levelNodes = null;
		if(DeviceManager.instance!=null)
		{
			DeviceManager.instance.DeviceOrientationChangedEvent.UnRegister(OnOrientationChange);
		}
		SafariManager.UnloadPark(SafariParkLoadType.SAFARI_PARK);	
		// The map's park, which LoadPark unloaded for the event's, is loaded back for the map.
		SafariManager.LoadPark(ParkController.instance.GetCurrentPark(), SafariParkLoadType.SAFARI_PARK, true);
		LeanTween.cancel(gameObject);
		if(_mapAnimal != null)
		{
			LeanTween.cancel(_mapAnimal);
			Destroy(_mapAnimal);
		}
	}
}
