/*
 * Places a player's avatar on the level track of the world map and keeps it in step with game
 * events. Init separates the local player from friends: the local player is registered for world
 * events and drives the node chest, rank label and tutorial arrow, while friends are stacked onto
 * nodes using the static PlayersPerLevel counter. Animals are spawned asynchronously through
 * AssetLoader, and NewAnimalSet finishes the setup when the spawn callback fires. Moving between
 * levels is a chain of callbacks: MoveTo rotates the animal, RotateFinished tweens the root to the
 * node, and MoveFinished turns the animal to the camera. OnDestroy undoes the shared counter, the
 * event registrations and the tweens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    [HeaderAttribute("Player Rank")]
    public GameObject PlayerRankBadge;
    public TextMesh PlayerRankLabel;
    
	public int LevelNumber;
	public bool IsMoving;
	public bool IsLocal;
	public bool IsAnimalFromCurrentPark;
	/// <summary>
	/// Set to true by TransitionAnimalOut when the map animal is sent out of view.
	/// </summary>
	public bool IsMapAnimalOffScreen;
	public MeshTextureUpdater TextureUpdater;
	public SpriteRenderer PictureBorder;
    public Vector3 Offset;
	public AnimalController PlayerAnimal;
	public Material RainbowChargeMaterial;
	public AnimationCurve RainbowChargeMaterialCurve;
	/// <summary>
	/// Where the avatar is parked when its level is not on the track, used by InitPlayerPosition
	/// and PlaceFriend.
	/// </summary>
	public Vector3 inactivePosition = new Vector3(-1000, 0, 0);
    
    /// <summary>
    /// Starter group spawned by NodesLoaded, and destroyed by RemoveStarters when the avatar is
    /// hidden.
    /// </summary>
    protected GameObject _startersObject;
    /// <summary>
    /// True while the favorite creature differs from the displayed animal; StateChanged uses this
    /// to swap the animal once the game returns to a world state.
    /// </summary>
    protected bool _newAnimal;

    private string _hatName;
	private bool _specialProp;
	private string _playerId;
    private string _animalName;
    private LevelNodeChest _nodeChest;
	
	/// <summary>
	/// Shared by every instance: the number of friend avatars placed on each level node. Init
	/// increments it to choose a friend's slot, and OnDestroy decrements it.
	/// </summary>
	public static Dictionary<int, int> PlayersPerLevel = new Dictionary<int, int>();
	
	/// <summary>
	/// Must run before the avatar is used: it sets the identity and the level, positions a local
	/// player, and then takes the local or friend path. For a friend, the hat and prop come from
	/// the arguments; for the local player they are read from PlayerState.
	/// </summary>
	public void Init(string id, bool isLocal, int levelNumber, ILoader<Texture2D> imageLoader, string animalName, string hatName = null, bool specialProp = false)
	{
		_playerId = id;
		IsLocal = isLocal;
		LevelNumber = levelNumber;
		// Runs after IsLocal and LevelNumber are set, because InitPlayerPosition only positions a
		// local player and reads that state.
		InitPlayerPosition();

		if (TextureUpdater != null)
		{
			TextureUpdater.SetImageFromLoader(imageLoader);
			if (!IsLocal)
			{
			    // Friend portraits are drawn at 60% of the local player's size.
			    TextureUpdater.transform.localScale = Vector3.one * 0.6f;
			}
		}

		if(IsLocal)
		{
			_hatName = PlayerState.GetFavoriteHat(animalName);
			_specialProp = PlayerState.IsSpecialProp(animalName);
		}
		else
		{
			_specialProp = specialProp;
			_hatName = hatName;
		}

	    transform.localScale = GameConfig.instance.LocalWorldAnimalSize*Vector3.one;
		// Load the player's animal.
		if(!IsLocal)
		{
            bool shouldShowFriend = true;
            
            // The first friend on a level creates the counter entry and takes slot 1. Later
            // friends take the next slot number, for example the third friend gets slot 3.
            if (!PlayersPerLevel.ContainsKey(levelNumber))
            {
                PlayersPerLevel.Add(levelNumber, 1);
                PlaceFriend(levelNumber, 1);
            }
            else
            {
                int friendsOnLevel = PlayersPerLevel[levelNumber] + 1;
                PlayersPerLevel[levelNumber] = friendsOnLevel;

                // Place the rest of the friends hanging on the node with the first one.
                PlaceFriend(levelNumber, friendsOnLevel);
                // A friend beyond MaxFriendsPerLevelNode is still counted and positioned, but no
                // animal is loaded for it.
                if (friendsOnLevel > GameConfig.instance.MaxFriendsPerLevelNode)
                {
                    shouldShowFriend = false;
                }
			}
			
			_animalName = animalName;
			if (shouldShowFriend)
			{
			    LoadPlayerAnimal(animalName);
			    if(PlayerAnimal != null)
			    {
					Util.ResetTransformLocal(PlayerAnimal.gameObject);

			        // The friend starts at zero scale and then grows to full friend size over 0.35
			        // seconds. The random delay of 2 to 4 seconds staggers the friends so they do
			        // not all appear at once.
			        transform.localScale = Vector3.zero;
			        LeanTween.scale(gameObject, GameConfig.instance.FriendWorldAnimalSize*Vector3.one, 0.35f).setEase(LeanTweenType.easeOutBack).setDelay(UnityEngine.Random.Range(2.0f, 4.0f));
			    }
			}
			else
			{
			    transform.localScale = GameConfig.instance.FriendWorldAnimalSize*Vector3.one;	//Scale the full size animal down for the smaller map.
			}
		}
		else
		{
			// Local user stuff.
		    PlayWind();
		    // Update the animal to equip the user's hat.
			WorldEventManager.RegisterForEvent(WorldEventType.ANIMAL_FAVORITED, AnimalFavorited);
			// Each registration here has a matching UnRegisterForEvent in OnDestroy; any new event
			// added here needs one there too.
			WorldEventManager.RegisterForEvent(WorldEventType.HAT_FAVORITED, HatFavorited);
			WorldEventManager.RegisterForEvent(WorldEventType.GAME_STATE_CHANGED, StateChanged);
            WorldEventManager.RegisterForEvent(WorldEventType.WORLD_STATE_CHANGED, WorldStateChanged);
		    if (GameConfig.instance.Mode.CardsEnabled)
		    {
				if (GameConfig.instance.Mode.RankEnabled)
				{
		            if (PlayerRankBadge != null)
                    {
                        PlayerRankBadge.SetActive(true);
                    }
				    WorldEventManager.RegisterForEvent(WorldEventType.ANIMAL_RANKED_UP, UpdatePlayerRank);
				    // Called once straight away so the label is filled in before the first
				    // ANIMAL_RANKED_UP event arrives.
				    UpdatePlayerRank();
				}

			    WorldEventManager.RegisterForEvent(WorldEventType.NODE_CHEST_OPENED, UpdateNodeChest);
			    UpdateNodeChest();
			}

		    // Until GameIntro-1 is completed, no animal is loaded and the portrait is hidden.
		    // Setting _newAnimal instead makes StateChanged load the favorite creature later, when
		    // the game reaches a world state.
		    if(PlayerState.IsTutorialCompleted("GameIntro-1"))
		    {
		        LoadPlayerAnimal(animalName);
		    }
		    else
		    {
                // Wait to show the creature until the user has gone through the intro part of the tut
		        IsAnimalFromCurrentPark = true;
		        _newAnimal = true;
                if (TextureUpdater != null) TextureUpdater.gameObject.SetActive(false);
            }
		}
        
		// Runs for both local and friend avatars, since the border color depends only on the
		// player id.
		UpdatePictureBorder();
	}

    /// <summary>
    /// The param is a boxed bool in which true means leave the view; it is inverted here so that
    /// inToView is true when the animal should appear.
    /// </summary>
    public void TransitionAnimalOut(object param)
    {
        bool inToView = !((bool)param);
        if (PlayerAnimal != null)
        {
            var delay = 0.0f;
            // Entering the view waits 0.3 seconds before starting; leaving starts at once and
            // marks the animal as off screen.
            if (inToView)
            {
                delay = 0.3f;
            }
            else
            {
                IsMapAnimalOffScreen = true;
            }

            if (LeanTween.isTweening(PlayerAnimal.gameObject))
            {
                LeanTween.cancel(PlayerAnimal.gameObject);
                // A running tween is cut short and the scale snaps to 1 when entering the view or
                // 0 when leaving (Convert.ToSingle maps a bool to 1 or 0), so the next transition
                // starts from a fixed size.
                PlayerAnimal.transform.localScale = Vector3.one*Convert.ToSingle(inToView);
            }
            
            LeanTween.delayedCall(PlayerAnimal.gameObject, delay, ()=>
            {
                // Null is checked again because the animal can be despawned during the delay.
                if (PlayerAnimal != null)
                {
                    PlayerAnimal.TransitionAnimalOut(inToView, true);
                }
            });
        }
    }
    
    /// <summary>
    /// When newAnimal is true and an animal is already shown, the old one turns toward a point
    /// offset by (6,6,6) from the avatar, jumps and moves there for 0.3 seconds. Only then is it
    /// despawned and the replacement spawned. In every other case the new animal is spawned at
    /// once.
    /// </summary>
    public virtual void LoadPlayerAnimal(string animalName, bool newAnimal = false)
	{
        if (newAnimal)
        {
            if (PlayerAnimal != null)
            {
                var movePosition = transform.position + new Vector3(6.0f, 6.0f, 6.0f);
                PlayerAnimal.transform.LookAt(movePosition);
                // PLAYER_ANIMAL_LOADED is sent when the old animal starts leaving, not when the
                // new one arrives.
                WorldEventManager.TriggerEvent(WorldEventType.PLAYER_ANIMAL_LOADED, null);		

                PlayerAnimal.JumpToView();
                LeanTween.move(PlayerAnimal.gameObject, movePosition, 0.3f).setOnComplete(()=>
                    {
                        if (PlayerAnimal != null)
                        {
                            PlayerAnimal.StopIdleSound();
                            
                            PlayerAnimal.RemoveHat();
                            AssetLoader.Despawn(this.gameObject, PlayerAnimal.gameObject);
                            // Cleared before LoadNewAnimal so no code treats the despawned object
                            // as the current animal while the new one is still spawning.
                            PlayerAnimal = null;
                            LoadNewAnimal(animalName);
                        }
                    }
                );
            }
            else
            {
                LoadNewAnimal(animalName);
            }
        }
        else
        {
            LoadNewAnimal(animalName);
        }
	}

    /// <summary>
    /// If AnimalConfig has no entry for the name, nothing is spawned and PlayerAnimal keeps its
    /// current value. Otherwise the spawn is asynchronous and NewAnimalSet receives the result.
    /// </summary>
    private void LoadNewAnimal(string animalName)
    {
        var animalData = AnimalConfig.instance.GetAnimal(animalName);
        if (animalData != null)
        {
            AssetLoader.Spawn<WorldAnimalLoader>(gameObject, animalData.PrefabName, NewAnimalSet);
        }
    }
    
    private void ShowGameIntro()
    {
    }

    /// <summary>
    /// The parameter is ignored; the default value lets the method serve both as an event handler
    /// and as a direct call from Init.
    /// </summary>
    private void UpdatePlayerRank(object param = null)
    {
        if (PlayerRankLabel != null)
        {
            PlayerRankLabel.text = PlayerState.GetPlayerOverallRank().ToString();
        }
    }
    
    public bool IsNewAnimalSelected()
    {
        return _newAnimal;
    }

    public void NewAnimalUpdated()
    {
        _newAnimal = false;
    }
    
    /// <summary>
    /// Runs on every GAME_STATE_CHANGED event. In the world, starter or node-chest states, it
    /// either swaps in a newly favorited animal or resumes the idle sound, the ambience and the
    /// tutorial arrow check. In any other state it silences the animal, and on the board it also
    /// hides the arrow and the ambience.
    /// </summary>
    private void StateChanged(object param)
    {
        if (GameManager.State == GameState.WORLD 
            || GameManager.State == GameState.STARTER
            || GameManager.State == GameState.SHOWING_NODE_CHEST)
        {
            if(_newAnimal) 
            {
                _newAnimal = false;
                // The flag is cleared before loading so that another state change during the swap
                // does not start a second swap.
                LoadPlayerAnimal(PlayerState.GetFavoriteCreature(), true);
            }
            else
            {
                // ANIMAL_READY_FOR_UPDATE is sent here when no swap is pending; when a swap is
                // pending, NewAnimalSet sends it after the new animal lands.
                WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_READY_FOR_UPDATE, null);
                
                if (PlayerAnimal != null)
                {
                    PlayerAnimal.PlayIdleSound();
                }
            
                // The arrow check is delayed by DelayToShowNodeArrow, and OnDestroy cancels it if
                // the avatar goes away first.
                Util.Invoke(this, CheckForNodeArrow, GameConfig.instance.DelayToShowNodeArrow);
                if (IsLocal)
                {
                    PlayWind();
                }
            }
        }
        else
        {
            if (PlayerAnimal != null)
            {
                PlayerAnimal.StopIdleSound();
            }
            
            if (GameManager.State == GameState.BOARD)
            {
                if (IsLocal)
                {
                    MenuManager.PopMenu("NodeTutorialArrow", 0.25f);
                }
                SoundManager.StopSFX("map_ambience");
            }
        }
    }

    private void PlayWind()
    {
        // The ambience loop is not started while the board is showing.
        if (GameManager.State != GameState.BOARD)
        {
            SoundManager.PlaySFX("map_ambience");
        }
    }

    /// <summary>
    /// Returns true when the pack tutorial counts as handled on this call. A player already in a
    /// clan has the tutorial marked completed without seeing it. Otherwise, the tutorial plays 0.5
    /// seconds later if the status menu exists and no tutorial is running. In the editor, that also
    /// requires ShowClanTutorialInEditor.
    /// </summary>
    public bool ClanTutorialCheck()
    {
        bool play = false;
        if(GameConfig.instance.Mode.ClansEnabled 
            && GameManager.CanJoinClan 
            && PlayerState.IsPlayersNameSet()
            && !PlayerState.IsTutorialCompleted("PackTutorial-1"))
        {
			if(ServiceManager.ClanService.MyClan != null)
			{
				play = true;
				PlayerState.TutorialCompleted("PackTutorial-1", true);
			}
            else if(StatusMenu.instance != null 
                && !TutorialManager.IsPlayingTutorial())
			{
				// The condition reduces to "not in the editor, or the editor flag is set".
				if(!Application.isEditor || (Application.isEditor && GameConfig.instance.ShowClanTutorialInEditor))
				{
					play = true;
					LeanTween.delayedCall(this.gameObject, 0.5f, delegate(){
                        // The foreground manipulator is looked up inside the delayed call, at the
                        // moment the tutorial starts.
                        TutorialManager.instance.MyForegroundManipulator = StatusMenu.instance.GetComponentInChildren<ForegroundManipulator>();
						TutorialManager.instance.PlayTutorial("PackTutorial-1", false, false);
					});
				}
			}
        }
        return play;
    }
    
    /// <summary>
    /// Spawns the starter group once, on the level 1 node. It unregisters from NODES_LOADED only
    /// after a successful spawn, so if level 1 is not loaded yet the next NODES_LOADED event tries
    /// again.
    /// </summary>
    private void NodesLoaded(object param)
    {
        if (_startersObject == null)
        {
            // Also load the starters.
            MapNode levelNode = TrackManager.GetLevelNode(1);
            if (levelNode != null)
            {
                _startersObject = Instantiate(Resources.Load("Prefabs/StarterGroupManager")) as GameObject;
                if (_startersObject != null)
                {
                    _startersObject.transform.localScale = Vector3.one;
                    _startersObject.transform.position = levelNode.transform.position;
                    WorldEventManager.UnRegisterForEvent(WorldEventType.NODES_LOADED, NodesLoaded);
                }
            }
        }
    }

    /// <summary>
    /// Callback for the spawns made in LoadNewAnimal. A null object, or one without an
    /// AnimalController, leaves the avatar without an animal. A local animal is initialized from
    /// the current favorite creature, not from the name that was requested.
    /// </summary>
    protected virtual void NewAnimalSet(GameObject animal)
    {
        if(animal != null)
        {
            PlayerAnimal = animal.GetComponent<AnimalController>();
            if(PlayerAnimal != null)
            {
                if(IsLocal)
                {
                    //Reset the animal to the local favorite if there is one
					string animalName = PlayerState.GetFavoriteCreature();
                    PlayerAnimal.Init(animalName, false, null, 0.1f, false, true);
					
                    PlayerAnimal.LoadHatFromAnimalName(animalName);
                    // The local animal starts at (8,6,6) relative to the avatar so that it can fly
                    // in to the centre.
                    PlayerAnimal.transform.localPosition = new Vector3(8,6,6);
					
                    // The fly-in is skipped while the camera is parked or while an
                    // ActionUpgradePark state is on the action stack; in that case the animal
                    // appears in place with a scale pop instead.
                    if(!CameraManager.IsParked && !GameManager.ActionFSM.ContainsStateInStack("ActionUpgradePark"))
                    {
						PlayerAnimal.transform.LookAt(transform.position);	
                        SoundManager.PlaySFX("fly_and_land");
                        PlayerAnimal.JumpToView();
                        LeanTween.moveLocal(PlayerAnimal.gameObject, Vector3.zero, 0.65f).setOnComplete(()=>
                            {
                                if (ParticleManager.instance != null)
                                {
                                    ParticleManager.instance.CreateEffect(ParticleManager.instance.SafariWorldDustEffect, transform.position);
                                }
                                // After landing, the animal turns toward the camera.
                                // ANIMAL_READY_FOR_UPDATE is sent only once the turn time has
                                // passed.
                                FaceCamera();
                                
                                LeanTween.delayedCall(PlayerAnimal.gameObject, GameConfig.instance.AvatarRotateTime, ()=>{
                                    // let the animal update the tutorial, only supposed to go in idle once the landing is over.
                                    WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_READY_FOR_UPDATE, null);
                                });
                            }
                        );
                    }
                    else
                    {
						//Ensure the position and rotation is setup properly.
						PlayerAnimal.transform.localPosition = Vector3.zero;
	                    PlayerAnimal.PlayerAnimalChanged();
	                    
                        PlayerAnimal.transform.localScale = Vector3.zero;
                        LeanTween.scale(PlayerAnimal.gameObject, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack).setOnComplete(()=>{
                            // let the animal update the tutorial, only supposed to go in idle once the landing is over.
                            WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_READY_FOR_UPDATE, null);
                        });
                    }
                }
                else
                {
                    // The friend's name and hat come from Init. If no name was stored, the animal
                    // keeps the appearance it was spawned with.
                    if (!string.IsNullOrEmpty(_animalName))
                    {
                        PlayerAnimal.Init(_animalName, false, null, 0.1f, true, false);
                        PlayerAnimal.UpdateAppearance(_animalName, _hatName, true, _specialProp);
					}

					transform.localScale = GameConfig.instance.FriendWorldAnimalSize * Vector3.one;	//Scale the full size animal down for the smaller map.
                    transform.rotation = Quaternion.identity;
                }
            }
        }
    }
    
    /// <summary>
    /// Only the local avatar reacts. The param is the name of the newly favorited animal.
    /// _newAnimal becomes true when that name differs from the shown animal, or when there is no
    /// name or no animal to compare with.
    /// </summary>
    private void AnimalFavorited(object param)
    {
        if (IsLocal)
        {
			string animalName = (string)param;
			// Reset the animal to the local favorite.
            if(!string.IsNullOrEmpty(animalName) && PlayerAnimal != null)
            {
                var otherAnimalName = PlayerAnimal.GetAnimalName();
                _newAnimal = !animalName.Equals(otherAnimalName);
            }
            else
            {
                _newAnimal = true;
            }
            if (_newAnimal)
            {
                // An ActionLoadNewPlayerAnimal is queued only if none is already on the stack, so
                // favoriting several times in a row queues a single swap.
                if (GameManager.ActionFSM != null && ! GameManager.ActionFSM.ContainsStateInStack(typeof (ActionLoadNewPlayerAnimal).Name))
                {
                    var newAction = new ActionLoadNewPlayerAnimal(this);
                    GameManager.ActionFSM.PushNext(newAction);
                }
            }    
        }
    }
    
    private void HatFavorited(object param)
    {
        string animalName = (string)param;
        // A hat change applies only when it belongs to the animal currently shown. Hats for other
        // animals are picked up when that animal is loaded.
        if(IsLocal && !string.IsNullOrEmpty(animalName) && PlayerAnimal != null && animalName == PlayerAnimal.GetAnimalName())
        {
            _hatName = PlayerState.GetFavoriteHat(animalName);
            PlayerAnimal.UpdateAppearance(animalName, _hatName);
		}
    }
    
    private void RemoveStarters()
    {
        if (_startersObject != null)
        {
            Destroy(_startersObject);
        }
    }

    public void SetImageFromLoader(ILoader<Texture2D> loader)
    {
        if (TextureUpdater != null)
		{ 
			TextureUpdater.SetImageFromLoader(loader);
		}
    }
    
    private void UpdatePictureBorder()
    {
        if (PictureBorder != null)
        {
            // The border color depends only on whether the id starts with "fb"; a null id gets the
            // second color.
            if(_playerId != null && _playerId.StartsWith("fb"))
            {
                PictureBorder.color = new Color(0.101960786f, 0.5803922f, 1.0f);
            }
            else
            {
                PictureBorder.color = new Color(0.31f, 0.39f, 0.73f);
            }
        }
    }
    
    /// <summary>
    /// Only the local player moves. The target is the level after MaxLevelCompleted; for example, 9
    /// completed gives level 10. When that level is missing or above MaxPlayableLevel, MoveFinished
    /// still runs so that LOCAL_PLAYER_UPDATED is sent.
    /// </summary>
    public void UpdatePosition()
    {
        if (IsLocal)
        {
            // Move the local player to the next level.
            var level = PlayerState.MaxLevelCompleted + 1;
            if (TrackManager.HasLevel(level) && level <= GameManager.MaxPlayableLevel)
            {
                MoveTo(level);
                CameraManager.MoveToLevel(level, CameraManager.MovementType.SLOW);
                SoundManager.PlaySFX("animal_run_next_level", 0.25f);
            }
            else
            {
                MoveFinished();
            }
        }
    }

    public void WorldStateChanged(object param)
    {
        UpdateNodeChest();
    }
    
    public void InitPlayerPosition()
    {
        if (IsLocal)
        {
            // Load the local player position.
            // We need to figure out what level they are on, or if there isn't more content.
            var level = Mathf.Min(PlayerState.MaxLevelCompleted + 1, GameManager.MaxPlayableLevel);
            if (TrackManager.HasLevel(level))
            {
                TeleportTo(level);
            }
            else
            {
                // Without a node for the level, the avatar is moved far off the map instead of
                // being left at its previous spot.
                gameObject.transform.position = inactivePosition;
            }
        }
    }
    
    private void CheckForNodeArrow()
    {
        // The arrow points to LevelToShowSafariTutorial while the player has completed at least 1
        // level and fewer than that level, and GameIntro-4 is done; otherwise it is removed.
        if (PlayerState.IsTutorialCompleted("GameIntro-4") &&
            PlayerState.MaxLevelCompleted >= 1 && PlayerState.MaxLevelCompleted < GameConfig.instance.LevelToShowSafariTutorial)
        {
            var levelTransform = TrackManager.GetLevelTransform(GameConfig.instance.LevelToShowSafariTutorial);
            MenuManager.PushMenu("NodeTutorialArrow", levelTransform.pos, Quaternion.identity, 0.1f);
        }
        else
        {
            MenuManager.PopMenu("NodeTutorialArrow", 0.25f);
        }
    }
    
    /// <summary>
    /// Puts the single chest object on the next chest level, or hides it when there is none. The
    /// object is created from the LevelNodeChest prefab the first time and reused after that; Init
    /// gets a second argument true only on reuse.
    /// </summary>
    public void UpdateNodeChest(object param = null)
    {
        if (GameConfig.instance.Mode.CardsEnabled)
        {
            int nextChestLevel = GetNextLevelNodeChest();

            // Offset the position so it doesn't cover the playerAnimal.
            Vector3 offsetPosition = Vector3.zero;
            // Every 20th level gets an extra offset; for example, a chest on level 40 is shifted
            // by (0.5, 0, 3.2). A result of 0 also passes this test, but the offset is not used
            // then.
            if (nextChestLevel%20 == 0)
            {
                offsetPosition = new Vector3(0.5f, 0, 3.2f);
            }
            
            if(nextChestLevel > 0)
            {
                if (_nodeChest != null)
                {
                    if(nextChestLevel > 0)
                    {
                        var nodePosition = TrackManager.GetLevelTransform(nextChestLevel);
                        _nodeChest.transform.position = nodePosition.pos + GameConfig.instance.AnimalLevel.LevelNodeChestOffset + offsetPosition;
                        _nodeChest.Init(nextChestLevel, true);
                    }
                    else
                    {
                        _nodeChest.ShowChest(false);
                    }
                }
                else
                {
                    // No one has been spawned yet so just add one.
                    var levelNodeChestPrefab = Resources.Load("Prefabs/LevelNodeChest") as GameObject;
                    if (levelNodeChestPrefab != null)
                    {
                        GameObject levelNodeChest = Instantiate(levelNodeChestPrefab);
                        if (levelNodeChest != null)
                        {
                            // The chest is parented to the game root, not to the avatar, so it
                            // stays on its node while the avatar moves.
                            levelNodeChest.transform.SetParent(GameManager.GameRoot.transform);
								                        
                            PRTransform nodePosition = TrackManager.GetLevelTransform(nextChestLevel);
                            levelNodeChest.transform.position = nodePosition.pos + GameConfig.instance.AnimalLevel.LevelNodeChestOffset + offsetPosition;

                            _nodeChest = levelNodeChest.GetComponent<LevelNodeChest>();
                            if (_nodeChest != null)
                            {
                                _nodeChest.Init(nextChestLevel);
                            }
                        }
                    }
                }
            }
            else if (_nodeChest != null)
            {
                _nodeChest.ShowChest(false);
            }
        }
    }
    
    /// <summary>
    /// True only when the chest exists and was last set up for the given level.
    /// </summary>
    public bool HasNodeChest(int level)
    {
        bool result = false;
        if (_nodeChest != null && _nodeChest.LevelNumber == level)
        {
            result = true;
        }
        return result;
    }
    
    public LevelNodeChest GetNodeChest()
    {
        return _nodeChest;
    }

    /// <summary>
    /// Starts at the node the player stands on and walks forward to the first level above
    /// LevelRequirement that is either MidTierChestLevelOffset past a multiple of
    /// LevelsBetweenMedTierChest or a multiple of LevelsBetweenLowTierChest. It returns 0 once it
    /// reaches MaxPlayableLevel without a match. Both spacing values must be nonzero, since integer
    /// modulo by zero throws.
    /// </summary>
    private int GetNextLevelNodeChest()
    {
        int levelNodeChestLevel = 0;
        bool found = false;
        int playerCurrentLevel = PlayerState.MaxLevelCompleted + 1;  // We want the node that the user is on.
        while (!found)
        {
            var nodeChestConfig = GameConfig.instance.Gacha.NodeChest;
            // Example with requirement 5, offset 3, medium spacing 10 and low spacing 4, starting
            // at 7: level 7 fails, since (7-3)%10=4 and 7%4=3. Level 8 passes, since 8%4=0, so 8
            // is returned.
            if (playerCurrentLevel > nodeChestConfig.LevelRequirement
                && (((playerCurrentLevel - nodeChestConfig.MidTierChestLevelOffset) % nodeChestConfig.LevelsBetweenMedTierChest == 0) || (playerCurrentLevel % nodeChestConfig.LevelsBetweenLowTierChest == 0)))
            {
                levelNodeChestLevel = playerCurrentLevel;
                found = true;
                continue;
            }

            // The limit is checked after the match test, so a chest on MaxPlayableLevel itself is
            // still found.
            if (playerCurrentLevel >= GameManager.MaxPlayableLevel)
            {
                found = true;
                levelNodeChestLevel = 0;
            }
            playerCurrentLevel++;
        }
        return levelNodeChestLevel;
    }

    /// <summary>
    /// Returns the world origin when no animal is loaded.
    /// </summary>
    public Vector3 GetCurrentPlayerAnimalPosition()
    {
        var position = Vector3.zero;
        if (PlayerAnimal != null)
        {
            position = PlayerAnimal.transform.position;
        }
        return position;
    }

    public void PlayPlayerAnimalRainbowChargeEffect(RainbowChargeMode mode, float duration)
    {
        // A mode outside the three cases logs a warning and plays the default EffectData.
        var effectData = default(EffectData);
        switch (mode)
        {
            case RainbowChargeMode.Low:
                effectData = ParticleManager.instance.MapAnimalRainbowChargeLowEffect;
                break;
            case RainbowChargeMode.Medium:
                effectData = ParticleManager.instance.MapAnimalRainbowChargeMediumEffect;
                break;
            case RainbowChargeMode.High:
                effectData = ParticleManager.instance.MapAnimalRainbowChargeHighEffect;
                break;
            default:
                Log.Warning(this, "Unknown type " + mode);
                break;
        }
        
        if (PlayerAnimal != null)
        {
            // Handle all charge particle effects
            ParticleManager.instance.CreateEffect(effectData, PlayerAnimal.transform.position);

            // Handle all additional charge effects, like material rainbow shimmer
            var effect = PlayerAnimal.GetComponent<RainbowChargeMaterialController>();
            // The material controller is added to the animal only the first time and reused after
            // that; its material and curve are assigned again on every call.
            if (effect == null)
            {
                effect = PlayerAnimal.gameObject.AddComponent<RainbowChargeMaterialController>();
            }

            if (effect != null)
            {
                effect.EffectMaterial = RainbowChargeMaterial;
                effect.RampCurve = RainbowChargeMaterialCurve;
                effect.Init();
                effect.PlayMaterialEffect();
            }
        }
    }

    /// <summary>
    /// Moves instantly, with no tween. The 1.5 unit x offset matches the end point that
    /// RotateFinished uses, so teleporting and walking leave the avatar in the same place.
    /// </summary>
    public void TeleportTo(int levelNumber)
    {
        LevelNumber = levelNumber;
        
        var levelPosition = TrackManager.GetLevelTransform(levelNumber);
        gameObject.transform.position = levelPosition.pos + new Vector3(1.5f,0,0);	
		
		//Make the local player always face the front of the track
		transform.rotation = Quaternion.identity;
    }
    
    /// <summary>
    /// The comparison uses the raw level; the value is clamped locally and then globally before it
    /// is stored and used. Moving happens in two stages: the animal turns toward the node over
    /// AvatarRotateTime, and RotateFinished then moves the root. If the avatar is already at the
    /// node's exact position, no tween starts and IsMoving stays unchanged.
    /// </summary>
    public void MoveTo(int level)
    {
        if (LevelNumber != level) {
            level = GameManager.ClampLevelLocal(level);
            level = GameManager.ClampLevelGlobal(level);
            LevelNumber = level;
            
            var item = TrackManager.GetLevelTransform(level);

            var diff = gameObject.transform.position - item.pos;
            if (diff.sqrMagnitude > 0)
            {
                IsMoving = true;
                // Cancels any move still running on the root so the new one does not conflict with
                // it.
                LeanTween.cancel(gameObject);
                var time = GameConfig.instance.AvatarRotateTime;

                // The target keeps the avatar's own height, so the turn is a yaw only.
                var lookPos = new Vector3(item.pos.x, transform.position.y, item.pos.z);
                var rot = Quaternion.LookRotation(lookPos-transform.position);

                if (PlayerAnimal != null)
                {
                    PlayerAnimal.gameObject.transform.localPosition = Vector3.zero;
                    // The level is passed as the completion parameter and comes back boxed to
                    // RotateFinished.
                    LeanTween.rotate(PlayerAnimal.gameObject, rot.eulerAngles, time).setEase(LeanTweenType.linear).setOnComplete(RotateFinished).setOnCompleteParam(level);

                    if (PlayerAnimal != null)
                    {
                        PlayerAnimal.Turn(time);
                    }
                }
                else
                {
                    // Without an animal there is nothing to turn, so the walk starts at once.
                    RotateFinished(level);
                }
            }
        }
        else
        {
            MoveFinished();
        }
    }
    
    /// <summary>
    /// Turns the animal to face backward (yaw 180). When the turn ends, the animal plays its
    /// interaction and the chest opens. With no animal loaded, the chest is not opened.
    /// </summary>
    public void OpenLevelNodeChest()
    {
        // Move the animal to sit in front of (face forward) the level node chest.
        LeanTween.cancel(gameObject);

        if (PlayerAnimal != null)
        {
            var time = GameConfig.instance.AvatarRotateTime;
            PlayerAnimal.Turn(time);

            PlayerAnimal.gameObject.transform.localPosition = Vector3.zero;

            LeanTween.rotate(PlayerAnimal.gameObject, new Vector3(0, 180, 0), time).setEase(LeanTweenType.linear).setOnComplete(()=>
            {
                if (PlayerAnimal != null)
                {
                    PlayerAnimal.ForceInteract(true);
                }
                if (_nodeChest != null)
                {
                    _nodeChest.Open();
                }
            });
        }
    }
    
    /// <summary>
    /// Takes a boxed int level, either from the tween callback or from a direct call in MoveTo. The
    /// root walks to the node over AvatarMoveTime, and the animal's walk animation is given the
    /// same duration so the two finish together.
    /// </summary>
    private void RotateFinished(object arg)
    {
        int level = (int)arg;
        var item = TrackManager.GetLevelTransform(level);
        var time = GameConfig.instance.AvatarMoveTime;
        var delay = 0.0f;
        LeanTween.move(gameObject, item.pos + new Vector3(1.5f,0,0), time).setDelay(delay).setEase(LeanTweenType.linear).setOnComplete(MoveFinished);
        
        if (PlayerAnimal != null)
        {
            PlayerAnimal.WalkToNextLevel(time + delay);
        }
        
        WorldEventManager.TriggerEvent(WorldEventType.LOCAL_PLAYER_MOVING, null);
    }

    /// <summary>
    /// End of every move path, including moves that did not happen. LOCAL_PLAYER_UPDATED is sent
    /// only for the local player, and IsMoving is cleared last.
    /// </summary>
    private void MoveFinished()
    {
        FaceCamera();
        
        if(IsLocal)
        {
            WorldEventManager.TriggerEvent(WorldEventType.LOCAL_PLAYER_UPDATED, null);
        }
        IsMoving = false;
    }

    /// <summary>
    /// Turns the animal's yaw toward the camera's fixed position over AvatarRotateTime, then puts
    /// it in idle. Any tween running on the animal is cancelled first.
    /// </summary>
    private void FaceCamera()
    {
        if (PlayerAnimal != null)
        {
            // Look towards rotation
            var camPos = CameraManager.GetFixedPosition();
            var correctedPos = new Vector3(camPos.x, transform.position.y, camPos.z);
            var rot = Quaternion.LookRotation(correctedPos-transform.position);

            LeanTween.cancel(PlayerAnimal.gameObject);
            LeanTween.rotate(PlayerAnimal.gameObject, rot.eulerAngles, GameConfig.instance.AvatarRotateTime)
                .setEase(LeanTweenType.linear).setOnComplete(PlayerAnimal.GoIdle);
            
            if (PlayerAnimal != null)
            {
                PlayerAnimal.Turn(GameConfig.instance.AvatarRotateTime);
            }
        }
    }
    
    /// <summary>
    /// Puts a friend avatar in the given slot of a level node, or offsets it from inactivePosition
    /// if the level does not exist. Slots 1 to 3 have fixed offsets, and slot 3 also moves the
    /// portrait. Slots from 4 up are stacked by 0.1 per step; for example, slot 6 gets (-6.2, 0.2,
    /// 0.2).
    /// </summary>
    public void PlaceFriend(int levelNumber, int nodePosition)
    {
        this.LevelNumber = levelNumber;
        Vector3 pos = inactivePosition;
        PRTransform item;
        if (TrackManager.HasLevel(LevelNumber))
        {
            item = TrackManager.GetLevelTransform(levelNumber);
            pos = item.pos;
        }

        Vector3 pivotPos;
        switch (nodePosition)
        {
            case 1:
                pivotPos = new Vector3(GameConfig.instance.FriendWorldNodeOffset, 0, -1.6f);
                break;
            case 2:
                pivotPos = new Vector3(GameConfig.instance.FriendWorldNodeOffset, 0, 1);
                break;
            case 3:
                pivotPos = new Vector3(GameConfig.instance.FriendWorldNodeOffset * 1.5f, 0, -0.2f);
                if (TextureUpdater != null)
                {
                    TextureUpdater.transform.localPosition = new Vector3(-.8f, 1.8f, 1);
                }
                break;
            default:
                pivotPos = new Vector3(-6 - (nodePosition - 4) * 0.1f, (nodePosition - 4) * 0.1f, (nodePosition - 4) * 0.1f);
                break;
        }
        transform.position = pos + pivotPos;
        
        //Make the local player always face the front of the track
        transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Hiding also destroys the starter group. The chest is shown only if GetNextLevelNodeChest
    /// still finds a chest level, and that check is made only for the local player. Showing resets
    /// the animal to full scale and idle, in case a transition left it scaled to zero.
    /// </summary>
    public void Show(bool show)
    {
        if (!show)
        {
            RemoveStarters();
        }

        if (TextureUpdater != null)
        {
            TextureUpdater.gameObject.SetActive(show);
        }

        if (IsLocal)
        {
            if (_nodeChest != null)
            {
                var levelToShowChest = GetNextLevelNodeChest();
                _nodeChest.ShowChest(show && levelToShowChest > 0);   // Only show the chest if there is one set.
            }
        }

        if (PlayerAnimal != null)
        {
            if (show)
            {
                PlayerAnimal.gameObject.SetActive(true);
                PlayerAnimal.transform.localScale = Vector3.one;
                PlayerAnimal.GoIdle();
            }
            else
            {
                PlayerAnimal.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The portrait is activated before the tween so that a hide can be seen scaling down. It is
    /// deactivated only when a hide tween completes.
    /// </summary>
    public void ShowPlayerPortrait(bool show)
    {
        if (TextureUpdater != null)
        {
            var easeType = LeanTweenType.easeInBack; // Hide
            if (show) easeType = LeanTweenType.easeOutBack;  // Show

            TextureUpdater.gameObject.SetActive(true);
            var showFloat = Convert.ToSingle(show);
            LeanTween.scale(TextureUpdater.gameObject, Vector3.one* showFloat, 0.3f)
                .setEase(easeType)
                .setOnComplete(
                    () =>
                    {
                        if (TextureUpdater != null)
                        {
                            TextureUpdater.gameObject.SetActive(show);
                        }
                    }
                );
        }
    }
	
	/// <summary>
	/// Reverses the setup done in Init. A friend's slot is released in the shared counter, which
	/// never goes below zero. Every event is unregistered, whether or not this avatar registered
	/// it. Tweens and pending invokes are cancelled so that no callback runs on the destroyed
	/// object, and then everything spawned under this object is despawned.
	/// </summary>
	protected void OnDestroy()
	{
		if(!IsLocal)
		{
			if(PlayersPerLevel.ContainsKey(LevelNumber))
			{
				if(PlayersPerLevel[LevelNumber] > 0)
                {
				    PlayersPerLevel[LevelNumber] = PlayersPerLevel[LevelNumber]-1;
                }
				else
				{
					PlayersPerLevel[LevelNumber] = 0;	
				}
			}
			else
			{
				Log.Debug(this, "Friend is on an unexpected level node, "+LevelNumber); 	
			}
		}
		
	    WorldEventManager.UnRegisterForEvent(WorldEventType.ANIMAL_FAVORITED, AnimalFavorited);
        WorldEventManager.UnRegisterForEvent(WorldEventType.HAT_FAVORITED, HatFavorited);
        WorldEventManager.UnRegisterForEvent(WorldEventType.NODE_CHEST_OPENED, UpdateNodeChest);
        WorldEventManager.UnRegisterForEvent(WorldEventType.WORLD_STATE_CHANGED, WorldStateChanged);
        WorldEventManager.UnRegisterForEvent(WorldEventType.GAME_STATE_CHANGED, StateChanged);
        WorldEventManager.UnRegisterForEvent(WorldEventType.ANIMAL_RANKED_UP, UpdatePlayerRank);

        LeanTween.cancel(gameObject);
        Util.CancelInvoke(this, RemoveStarters);
        Util.CancelInvoke(this, CheckForNodeArrow);
        if (PlayerAnimal != null)
        {
            LeanTween.cancel(PlayerAnimal.gameObject);
        }

        if (TextureUpdater != null)
        {
            LeanTween.cancel(TextureUpdater.gameObject);
        }

        AssetLoader.DespawnAll(gameObject);
    }
}
