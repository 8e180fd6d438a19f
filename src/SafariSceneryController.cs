/*
 * Drives one safari park scenery node: it decides which animal the node shows, follows that node's
 * achievement, and replays or plays the node's stage upgrade animations on its own Animator and on
 * any sub-object Animators. Init resolves the achievement and animal, loads sub-objects, poses
 * already completed stages at their end frames, and loads the animal if the park is unlocked. An
 * upgrade runs as CompleteStage, then playUpgradeAnimation, then playSceneryUpgradeAnimation, each
 * passing on through a delayed call. The stage being played is shared between these steps in
 * _animatingStage. ACHIEVEMENT_CHECK events feed nodeRefresh, which may mark rewards granted and
 * so switch the upgrade's ending to the animal unlock popup.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

//------------------------------------------------------------------------------
/// \brief Scenery controller for the safari park
///
public class SafariSceneryController : MonoBehaviour
{
	/// HIDDEN PUBLIC MEMBER VARIABLES
	///
	
	[HideInInspector]
	public string AchievementID;

	/// <summary>
	/// Refreshed by nodeRefresh on each ACHIEVEMENT_CHECK; playSceneryUpgradeAnimation and
	/// QuickAdvanceStage read it to choose whether the animal is revealed.
	/// </summary>
	[HideInInspector]
	public AchievementState AchievementState;

	/// <summary>
	/// Set from the node's animal override or from the achievement's award; LoadAnimal does nothing
	/// while it is null or empty.
	/// </summary>
	[HideInInspector]
	public string AchievementAnimal;

	/// PUBLIC MEMBER VARIABLES
	///
	
	public readonly LANVANIAEvent AchievementStateChangedEvent = new LANVANIAEvent();	

	/// PRIVATE MEMBER VARIABLES
	/// 
	
	private string _sceneryInteractAnim 	= "Park_Anim";
	/// <summary>
	/// Name of the child object that Init looks up with a recursive search and exposes as
	/// InteractLocator.
	/// </summary>
	private string _sceneryInteractName 	= "Safari_Interact";
	private string _sceneryIdle 			= "Idle";
	/// <summary>
	/// State name of the intro clip, played by CheckForIntroAnim and re-posed by
	/// initStageAnimations for the lion node once that tutorial is done.
	/// </summary>
	private string _sceneryIntroFTUEAnim 	= "Take 001";

	/// <summary>
	/// Stays null until the spawn callback in LoadAnimal runs, which blocks a second spawn for the
	/// same node.
	/// </summary>
	private AnimalController _animalRef;
	private Animator _animator;
	private SafariSceneryEffects _sceneryEffects;
	/// <summary>
	/// Created only for Water nodes, parented to the spawned animal; the ripple Start and Stop
	/// methods do nothing while it is null.
	/// </summary>
	private EffectController _waterRippleEffect;

	/// <summary>
	/// Empty until the async sub-object load in Init completes; the loops that drive sub-object
	/// animators then see the loaded list.
	/// </summary>
	private List<SafariSubObjectController> _subObjectList = new List<SafariSubObjectController>();

	[HideInInspector]
	public SafariNodeData SceneryNode;

	[HideInInspector]
	public GameObject InteractLocator;

	/// <summary>
	/// The next three positions are stored without the park offset, except the card location, which
	/// Init shifts once; callers add _parkOffset when using them.
	/// </summary>
	private PRTransform _animalLocation;
	private PRTransform _propCameraLocation;
	private PRTransform _cardLocation;

	private const float _signDelay = 12f;
	private const float _cameraTransitionDuration = 0.5f;
	/// <summary>
	/// Animator integer parameter on sub-objects: CompleteStage sets it to the parsed unlock ID,
	/// and playSceneryUpgradeAnimation resets it to 0.
	/// </summary>
	private const string IDLE_TO_UPGRADE_TRANSITION = "IdleToUpgradeTransition";
	/// <summary>
	/// Animator bool on sub-objects: true while end poses are applied on load, false before a live
	/// upgrade plays.
	/// </summary>
	private const string INSTANT_MODE = "InstantMode";
	/// <summary>
	/// The ID group takes the digits after the first word character that are followed by an
	/// underscore. For example, "Upgrade3_Main" gives 3. Because \w also matches digits, "12_x"
	/// gives 2, not 12.
	/// </summary>
	private const string UNLOCK_STAGE_PATTERN = @"\w(?<ID>\d+)_\w*";
	
	private string _parkName;
	
	private Vector3 _parkOffset = Vector3.zero;
	
	/// <summary>
	/// True only while initStageAnimationsCoroutine runs; Initialized reports its inverse.
	/// </summary>
	private bool _isInstantAnimating;
	/// <summary>
	/// Set by CompleteStage and read later by the delayed upgrade steps, so it must be set before
	/// playUpgradeAnimation runs.
	/// </summary>
	private SafariNodeStageData _animatingStage;

	private SceneryMeshCombiner _combiner;

	public string ParkName
	{
		get
		{
			return _parkName;
		}
	}
	
	/// <summary>
	/// True except during the synchronous end-pose pass in initStageAnimationsCoroutine.
	/// </summary>
	public bool Initialized
	{
		get
		{
			return !_isInstantAnimating;
		}
	}
	
	void Awake()
	{
		_animator = GetComponentInChildren<Animator>();
	}

	// Initialize the scenery node
	public void Init(SafariNodeData node, PRTransform animalLocation, PRTransform signLocation, PRTransform propCameraLocation, PRTransform cardLocation, PRTransform boosterLocation, SafariData currentData)
	{
		// Reuses an existing SceneryMeshCombiner or adds one, so Show/HideAnimatedMesh always have
		// a target after Init.
		_combiner = gameObject.GetComponent<SceneryMeshCombiner>();
		if (_combiner == null)
		{
			_combiner = gameObject.AddComponent<SceneryMeshCombiner>();
		}

		_animalLocation = animalLocation;
		_parkName = currentData.Name;
		_propCameraLocation = propCameraLocation;
		_cardLocation = cardLocation;

		_parkOffset = currentData.ParkOffset;
		// Applied once here, so GetCardLandingPosition returns the offset position.
		_cardLocation.pos += _parkOffset;
		
		SceneryNode = node;
		if (SceneryNode != null)
		{
			_sceneryEffects = GetComponentInChildren<SafariSceneryEffects>();
			
			// An animal override bypasses achievement tracking entirely: the animal loads at once
			// and no ACHIEVEMENT_CHECK handler is registered.
			if(!string.IsNullOrEmpty(SceneryNode.AnimalOverride))
			{
				AchievementAnimal = SceneryNode.AnimalOverride;
				LoadAnimal();
			}
			else
			{
				if(!string.IsNullOrEmpty(SceneryNode.AchievementOverride))
				{
					AchievementID = SceneryNode.AchievementOverride;
				}
				else
				{
					AchievementID = SceneryNode.UniqueID;
				}

				if(!string.IsNullOrEmpty(AchievementID))
				{
					AchievementState = ServiceManager.Achievement.GetAchievementState(AchievementID);
					AchievementAnimal = ServiceManager.Achievement.GetAnimalAward(AchievementID);
					
					// Nodes whose rewards are already granted never listen; the others listen
					// until nodeRefresh sees Completed and unregisters.
					if(AchievementState != AchievementState.RewardsGranted)
					{
						WorldEventManager.RegisterForEvent(WorldEventType.ACHIEVEMENT_CHECK, nodeRefresh);
					}
				}
				else
				{
					Log.Warning(this, "Achievement for " + SceneryNode.UniqueID + " could not be retrieved.");		
				}
			}
			
			InteractLocator = Util.FindChildRecursive(this.gameObject, _sceneryInteractName);
		}

		if (node != null && node.subObjects != null
			&& node.subObjects.Length > 0)
		{
			if (currentData.Model != null
				&& currentData.Model != null)
			{
				// Stage animations wait for the sub-objects so that their animators are posed
				// together with the main one.
				SafariManager.LoadSubObjectsFromList(currentData.Model, currentData.PrefabName, node.subObjects, (List<SafariSubObjectController> subObjects) =>
				{
					_subObjectList = subObjects;
					initStageAnimations();
				});
			}			
		}
		else
		{
			initStageAnimations();
		}

		// For a park that is not unlocked, no animal is loaded here; it appears later through the
		// upgrade path instead.
		if (SafariManager.IsParkUnlocked(_parkName)) {
			loadState ();
		}

		SafariManager.CheckLoadComplete();
	}
	
	public void LoadAnimal(bool justUnlocked=false, float delay=0f)
	{
		if (_animalRef == null && !string.IsNullOrEmpty(AchievementAnimal))
		{	
			if (AchievementAnimal.Equals(PlayerState.GetFavoriteCreature()) && PlayerManager.LocalPlayer != null)
			{
				PlayerManager.LocalPlayer.IsAnimalFromCurrentPark = true;
			}

			// The animal is spawned under this object's parent; the callback may run after this
			// component is destroyed, hence the this != null check.
			AssetLoader.Spawn<AssetLoader>(this.transform.parent.gameObject, AnimalConfig.instance.GetAnimal(AchievementAnimal).PrefabName, delegate(GameObject animObj)
			{
		
				if(animObj != null && this != null)
				{
					// Example: an animal location at (1,0,2) with a park offset of (100,0,0)
					// places the animal at (101,0,2).
					animObj.transform.position = _animalLocation.pos + _parkOffset;
					animObj.transform.rotation = _animalLocation.rot;
					Util.SetLayerAll(animObj, LayerMask.NameToLayer("World"));
					_animalRef = animObj.GetComponent<AnimalController>();
					if(_animalRef != null)
					{
						_animalRef.Init(AchievementAnimal, justUnlocked, this, delay, false, false);
					}
					
					if(SceneryNode.Type == SafariNodeData.SafariNodeEnvironmentType.Water && _waterRippleEffect == null)
					{
						_waterRippleEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.SafariParkRipplesEffect);
						
						if(_waterRippleEffect != null)
						{
							_waterRippleEffect.transform.SetParent (animObj.transform);
							_waterRippleEffect.transform.localPosition = Vector3.zero;
						}
					}
				}
			});
		}
	}

	public PRTransform GetCardLandingPosition()
	{
		return _cardLocation;
	}

	/// <summary>
	/// Returns 0 for null, empty or non-matching names, so sub-object transitions then receive 0.
	/// </summary>
	public int ParseUnlockStageID(string unlockStageName)
	{
		int unlockID = 0;

		if(!String.IsNullOrEmpty(unlockStageName))
		{
			var match = Regex.Match(unlockStageName, UNLOCK_STAGE_PATTERN, RegexOptions.Singleline);

			if(match.Success) 
			{
				var groups = match.Groups;
				if (groups["ID"] != null)
				{
					unlockID = Util.StringToInt(groups["ID"].Value);
				}
			}
		}

		return unlockID;
	}

	public void CheckForIntroAnim()
	{
		// Runs only for the "animalLion" node before tutorial "GameIntro-1" is complete;
		// initStageAnimations takes the opposite case.
		if(!String.IsNullOrEmpty(AchievementAnimal) && AchievementAnimal.Equals("animalLion") && !PlayerState.IsTutorialCompleted("GameIntro-1"))
		{
			ShowAnimatedMesh();

			// Stays 0 if the state or clip is missing, in which case the camera move, terrain
			// update and mesh hiding all end at once.
			float introAnimTime = 0;
			if (_animator != null && _animator.HasState (0, Animator.StringToHash( _sceneryIntroFTUEAnim)))
			{
				AnimationClip animClip = Util.GetAnimationClipFromAnimator(_animator, _sceneryIntroFTUEAnim);
				if(animClip != null)
				{
					introAnimTime = animClip.length;

					_animator.Play (_sceneryIntroFTUEAnim);
					foreach (SafariSubObjectController subObjectController in _subObjectList)
					{
						if (subObjectController != null)
						{
							Animator subObjAnimator = subObjectController.GetAnimator ();
							if (subObjAnimator != null)
							{
								subObjAnimator.Play (_sceneryIntroFTUEAnim);
							}
						}
					}
				}
			}

			//Start camera move out.
			startTerrainMaterialUpdate();
			// The camera jumps to the node's prop view and then pulls out over the intro clip's
			// length.
			CameraManager.TeleportTo(_propCameraLocation.pos + _parkOffset, _propCameraLocation.rot);
			CameraManager.MoveOut(introAnimTime, null, LeanTweenType.easeInOutCubic);
			Util.Invoke(this, stopTerrainMaterialUpdate, introAnimTime);
			Util.Invoke(this, HideAnimatedMesh, introAnimTime);
		}
	}
	/// <summary>
	/// Needs _animatingStage set by CompleteStage; the scenery animation follows after that stage's
	/// UnlockAnimationDelay.
	/// </summary>
	public void playUpgradeAnimation()
	{
		if(_sceneryEffects != null)
		{
			_sceneryEffects.PlayMainUpgradeEffect(_animatingStage.UnlockName);
		}
		SoundManager.PlaySFX("park_upgraded");
		Util.Invoke(this, playSceneryUpgradeAnimation, _animatingStage.UnlockAnimationDelay);
	}

	private void PlaySubObjectTransition()
	{
		foreach (SafariSubObjectController subObjectController in _subObjectList)
		{
			if (subObjectController != null)
			{
				Animator subObjAnimator = subObjectController.GetAnimator ();
				if (subObjAnimator != null)
				{
					// Every sub-object receives the same ID, parsed from the current stage's
					// unlock name.
					int unlockID = ParseUnlockStageID(_animatingStage.UnlockName);
					subObjAnimator.SetInteger (IDLE_TO_UPGRADE_TRANSITION, unlockID);
				}
			}
		}
	}

	// Play the animation for the upgrade of this scenery node
	private void playSceneryUpgradeAnimation()
	{
		// Shown for the clip's duration; it is hidden one second after the clip ends.
		ShowAnimatedMesh();
		
		float upgradeAnimTime = 0;
		if(_animatingStage != null && !string.IsNullOrEmpty(_animatingStage.UnlockName) && _animator != null)
		{
			if (_animator.HasState(0, Animator.StringToHash( _animatingStage.UnlockName)))
			{
				_animator.Play(_animatingStage.UnlockName);
				
				AnimationClip animClip = Util.GetAnimationClipFromAnimator(_animator, _animatingStage.UnlockName);
				if(animClip != null)
				{
					upgradeAnimTime = animClip.length;
				}

				if (TaskUpgradeSFXConfig.instance != null) {
					TaskUpgradeSFXConfig.instance.Play (_animatingStage.UnlockName);
				}
				
				foreach (SafariSubObjectController subObjectController in _subObjectList)
				{
					if (subObjectController != null)
					{
						Animator subObjAnimator = subObjectController.GetAnimator ();
						// Sub-objects without the state are left untouched. The ones that have it
						// leave instant mode, play the stage, and have the transition integer
						// reset so that they do not retrigger.
						if (subObjAnimator != null && subObjAnimator.HasState(0, Animator.StringToHash( _animatingStage.UnlockName)))
						{
							subObjAnimator.SetBool (INSTANT_MODE, false);
							subObjAnimator.Play(_animatingStage.UnlockName);
							subObjAnimator.SetInteger (IDLE_TO_UPGRADE_TRANSITION, 0);
						}
					}
				}
			}
			else
			{
				Log.Error (this, string.Format("Animation {0} is missing", _animatingStage.UnlockName));
			}
		}
		
		if(_sceneryEffects != null)
		{
			_sceneryEffects.PlayUpgradeEffect(_animatingStage.UnlockName);
		}

		startTerrainMaterialUpdate();
		Util.Invoke(this, stopTerrainMaterialUpdate, upgradeAnimTime);
		Util.Invoke(this, HideAnimatedMesh, upgradeAnimTime + 1);

		// RewardsGranted is normally set by nodeRefresh during the ACHIEVEMENT_CHECK that
		// CompleteStage fires, before this delayed step runs.
		if(AchievementState == AchievementState.RewardsGranted)
		{
			GameManager.ActionFSM.PushNext(new ActionAnimalUnlockPopup(this));
			
			PRTransform animalCameraTransform = GetCameraLocation();
			// A "<animal>_unlock" camera locator in the park data overrides the default prop
			// camera view.
			StageCameraLocator locator = SafariManager.CurrentData.GetCameraLocator(AchievementAnimal + "_unlock");
			if (locator != null)
			{
				animalCameraTransform = new PRTransform(locator.Position, Quaternion.Euler(locator.Rotation));
			}

			// Example: a 3 s clip with an AnimalAppearDelay of 1.5 moves the camera 4.5 s after
			// the upgrade starts. Both branches finish by triggering SAFARI_UPGRADE_COMPLETE.
			float delay = upgradeAnimTime + SceneryNode.AnimalAppearDelay;
			LeanTween.delayedCall(gameObject, delay, () =>
			{
				CameraManager.MoveIn(animalCameraTransform.pos, animalCameraTransform.rot, GameConfig.instance.Cam.CameraLocatorSpeed, () =>
										{
											WorldEventManager.TriggerEvent(WorldEventType.SAFARI_UPGRADE_COMPLETE);
										}, LeanTweenType.easeInOutQuad);	// animal is delayed to allow for particle effect to settle
			});
		}
		else
		{
			// Return to front facing
			LeanTween.delayedCall(gameObject, 1f + upgradeAnimTime, () =>
			{
				TrackManager.ShowMapNodeUI(true);
				WorldEventManager.TriggerEvent(WorldEventType.SAFARI_UPGRADE_COMPLETE);
			});
		}
	}
	
	public PRTransform GetCameraLocation()
	{
		PRTransform returnTransform = _propCameraLocation;
		// Adds the park offset to the prop camera location so the result is in world space.
		returnTransform.pos += _parkOffset;
		return returnTransform;
	}

	public void StopInteract()
	{
		// Skipped entirely when the animator's object is inactive, including stopping the interact
		// effect.
		if(_animator != null && _animator.gameObject.activeSelf)
		{
			if (_animator.HasState(0, Animator.StringToHash( _sceneryIdle)))
			{
				_animator.Play (_sceneryIdle);
			}
			
			if(_sceneryEffects)
			{
				_sceneryEffects.StopInteractEffect();
			}
		}
	}
	
	public void PlayInteract()
	{
		ShowAnimatedMesh();

		// The ripple is paused during the interaction and restarted when the clip's length has
		// elapsed.
		StopRippleEffect();

		float interactAnimTime = 0;
		if (_animator != null)
		{
			if (_animator.HasState(0, Animator.StringToHash( _sceneryInteractAnim)))
			{
				_animator.Play(_sceneryInteractAnim);

				AnimationClip animClip = Util.GetAnimationClipFromAnimator(_animator, _sceneryInteractAnim);
				if(animClip != null)
				{
					interactAnimTime = animClip.length;
				}
			}
			else if (!string.IsNullOrEmpty(_sceneryInteractAnim))
			{
				Log.Debug(this, "Missing scenery animation for " + _sceneryInteractAnim);
			}
		}
		
		if(_sceneryEffects)
		{
			_sceneryEffects.PlayInteractEffect();
		}

		LeanTween.delayedCall(gameObject, interactAnimTime, () =>
		                      {	
		                      	StartRippleEffect();
		                      	HideAnimatedMesh();
		                      });
	}

	public void AnimalRankedUp()
	{
		if (ParkController.instance != null)
		{
			ParkController.instance.MoveCameraPosition(_propCameraLocation.pos + _parkOffset, _propCameraLocation.rot, _cameraTransitionDuration, 0f);
		}
	}

	public void ZoomOnAnimalTap()
	{
		PRTransform animalCameraTransform = GetCameraLocation();
		StageCameraLocator locator = SafariManager.CurrentData.GetCameraLocator(AchievementAnimal + "_unlock");
		if (locator != null)
		{
			animalCameraTransform = new PRTransform(locator.Position, Quaternion.Euler(locator.Rotation));
		}
		CameraManager.MoveIn(animalCameraTransform.pos, animalCameraTransform.rot, GameConfig.instance.Cam.CameraLocatorSpeed, null, LeanTweenType.easeInOutQuad);
	}
	
	public void Poke()
	{
		// Squashes the node to 0.8 height over 0.2 s, then springs back to full scale over 0.7 s
		// with an elastic ease.
		LeanTween.scale(gameObject, new Vector3(1f, 0.8f, 1f), 0.2f).setOnComplete( () =>
		{
			LeanTween.scale(gameObject, Vector3.one, 0.7f).setEase(LeanTweenType.easeOutElastic);
		});
	}
	
	public void QuickAdvanceStage(bool playAnimation=true)
	{
		// Applies only to nodes with an achievement and exactly one stage.
		if(SceneryNode != null && !String.IsNullOrEmpty(AchievementID) && SceneryNode.Stages != null && SceneryNode.Stages.Count == 1)
		{
			CompleteStage(SceneryNode.Stages[0]);
			// Cancels the call that CompleteStage just scheduled, so the upgrade either plays at
			// once below or not at all.
			Util.CancelInvoke(this, playUpgradeAnimation);
			WorldEventManager.TriggerEvent(WorldEventType.ACHIEVEMENT_CHECK);
			if (playAnimation)
			{
				playUpgradeAnimation();
			}
			else if (AchievementState == AchievementState.RewardsGranted)
			{
				if (ParkController.instance != null)
				{
					ParkController.instance.MoveCameraPosition(_propCameraLocation.pos + _parkOffset, _propCameraLocation.rot, _cameraTransitionDuration, 0f);
				}
				// Without the animation, a granted reward jumps straight to the prop camera and
				// loads the animal as just unlocked.
				HideSignLoadAnimal();
			}
		}
	}

	/// <summary>
	/// Completes every stage the node has left: all at once when instant, otherwise the last one
	/// plays its upgrade, which ends in SAFARI_UPGRADE_COMPLETE.
	/// </summary>
	public void InitFastUpgrade(bool instant)
	{
		SafariNodeStageData last = null;
		foreach(SafariNodeStageData stage in SceneryNode.Stages)
		{
			if(!PlayerState.IsParkStepComplete(stage.StageId))
			{
				PlayerState.CompleteParkStep(stage.StageId);
				// Keeps the last stage, in list order, that was still incomplete; stays null if
				// all stages were already done.
				last = stage;
			}
		}

		if(!instant && last != null)
		{
			CompleteStage(last);
		}
		else
		{
			// Reached when instant is set or nothing was left to complete; no animation plays,
			// only the achievement recheck.
			WorldEventManager.TriggerEvent(WorldEventType.ACHIEVEMENT_CHECK);
		}
	}

	public void CompleteStage(SafariNodeStageData stage, float delay=0f)
	{
		_animatingStage = stage;

		if (stage != null)
		{
			PlayerState.CompleteParkStep(stage.StageId);
			// A fixed half second is added, so delay 0 schedules playUpgradeAnimation 0.5 s later.
			// The sub-object transition integer is set before then.
			delay += 0.5f;
			PlaySubObjectTransition();
			Util.Invoke(this, playUpgradeAnimation, delay);
			if(!String.IsNullOrEmpty(AchievementID))
			{
				WorldEventManager.TriggerEvent(WorldEventType.ACHIEVEMENT_CHECK);
			}
		}
	}

	/// <summary>
	/// Completes the node's next stage and plays its upgrade.
	/// </summary>
	public void AdvanceStage()
	{
		// The stored value is used as the index of the next stage: with 2 of 3 stages done it
		// picks Stages[2], and at Count nothing happens.
		int stage = PlayerState.GetSafariNodeStage(SceneryNode.UniqueID);
		if(stage < SceneryNode.Stages.Count)
		{
			CompleteStage(SceneryNode.Stages[stage]);
		}
	}

	/// <summary>
	/// The scenery of this park keeps no sign (Init ignores its sign location): there is none to show.
	/// </summary>
	public void ShowSign()
	{
	}

	/// <summary>
	/// Loads the animal flagged as just unlocked.
	/// </summary>
	private void HideSignLoadAnimal(float delay=0)
	{
		LoadAnimal(true, delay);
	}

	public void StopRippleEffect()
	{
		if (_waterRippleEffect != null)
		{
			_waterRippleEffect.StopEffect();
		}
	}

	public void StartRippleEffect()
	{
		if (_waterRippleEffect != null)
		{
			_waterRippleEffect.PlayEffect();
		}
	}

	public bool IsInSpecialPark()
	{	
		bool isSpecialPark = false;
		
		// Compares the name with a plain ordinal Equals, so any other spelling or casing is not
		// treated as the special park.
		if(!String.IsNullOrEmpty(_parkName) && _parkName.Equals("SpecialPark"))
		{
			isSpecialPark = true;
		}
		
		return isSpecialPark;
	}

	private void nodeRefresh(object param=null)
	{
		if(SceneryNode != null && !string.IsNullOrEmpty(AchievementID))
		{
			AchievementState currAchievement = AchievementState;
			AchievementState = ServiceManager.Achievement.GetAchievementState(AchievementID);

			// An achievement override forces handling even when the state is unchanged.
			if(currAchievement != AchievementState || !string.IsNullOrEmpty(SceneryNode.AchievementOverride))
			{
				if(AchievementState == AchievementState.Completed)
				{
					// Marked locally before collecting, so code reacting to the change event
					// already sees RewardsGranted.
					AchievementState = AchievementState.RewardsGranted;
					ServiceManager.Achievement.CollectAchievement(AchievementID);

					if(!string.IsNullOrEmpty(SceneryNode.AchievementOverride))
					{
						WorldEventManager.TriggerEvent(WorldEventType.ACHIEVEMENT_CHECK);
					}
					
					WorldEventManager.UnRegisterForEvent(WorldEventType.ACHIEVEMENT_CHECK, nodeRefresh);
				}
				
				AchievementStateChangedEvent.Invoke();
			}
		}
	}
	
	private void loadState()
	{
		// The animal is shown on load only after the intro tutorial, a granted reward, and an
		// unlocked animal.
		if(SceneryNode != null && 
		   PlayerState.IsTutorialCompleted("GameIntro-1") &&
		   AchievementState == AchievementState.RewardsGranted &&
		   PlayerState.IsAnimalUnlocked(AchievementAnimal))
		{
			LoadAnimal();
		}
	}


	private void startTerrainMaterialUpdate()
	{
		setTerrainMaterialUpdate(true);
	}

	public void ShowAnimatedMesh()
	{
		if(_combiner != null)
		{
			_combiner.ShowAnimatedMesh (true);
		}
	}

	public void HideAnimatedMesh()
	{
		if(_combiner != null)
		{
			_combiner.ShowAnimatedMesh (false);
		}
	}

	private void stopTerrainMaterialUpdate()
	{
		setTerrainMaterialUpdate(false);
	}
	
	private void setTerrainMaterialUpdate(bool start)
	{
		// The park object is looked up by name on every start and stop; a missing park or terrain
		// only logs a warning.
		GameObject parkGameObject = SafariManager.GetParkGameObject(_parkName);
		if(parkGameObject != null)
		{
			TerrainController terrain = parkGameObject.GetComponent<TerrainController>();
			if(terrain != null)
			{
				if(start)
				{
					terrain.StartUpdatingMaterials();
				}
				else
				{
					terrain.StopUpdatingMaterials();
				}
			}
			else
			{
				Log.Warning(this, "No TerrainController found for park " + _parkName);
			}
		}
		else
		{
			Log.Warning(this, "Couldn't retrieve GameObject for park " + _parkName);
		}
	}

	private void initStageAnimations()
	{
		if(SceneryNode != null && !_isInstantAnimating)
		{
			List<string> upgradeList = new List<string>();

			// For the lion node after the tutorial, only the intro clip is re-posed; otherwise
			// every completed stage with an unlock name is, in stage order.
			if(!string.IsNullOrEmpty(AchievementAnimal) && AchievementAnimal.Equals("animalLion") && PlayerState.IsTutorialCompleted("GameIntro-1"))
			{
				upgradeList.Add(_sceneryIntroFTUEAnim);
			}
			else
			{
				foreach(SafariNodeStageData stage in SceneryNode.Stages)
				{
					if (PlayerState.IsParkStepComplete(stage.StageId) && !string.IsNullOrEmpty(stage.UnlockName))
					{
						upgradeList.Add(stage.UnlockName);
					}
				}
			}
			
			initStageAnimationsCoroutine(upgradeList);
		}
	}

	private void initStageAnimationsCoroutine(List<string> animations)
	{
		// Runs synchronously within one call; with speed at 0, each state is posed at its end
		// without playing forward.
		_isInstantAnimating = true;
		if (_animator != null)
		{
			_animator.speed = 0;
		}
		if(animations != null)
		{
			foreach(string animation in animations)
			{
				if (_animator != null)
				{
					instantPlayUpgradeAnimation(_animator, animation);
				}
				foreach (SafariSubObjectController subObjectController in _subObjectList)
				{
					if (subObjectController != null)
					{
						Animator subObjAnimator = subObjectController.GetAnimator ();
						if (subObjAnimator != null)
						{
							// Sub-objects are flagged as instant before being posed, and each
							// animation also enables its ambient effect.
							subObjAnimator.SetBool (INSTANT_MODE, true);
							instantPlayUpgradeAnimation(subObjAnimator, animation);
						}
					}
				}
			
				if(_sceneryEffects != null)
				{
					_sceneryEffects.EnableAmbientEffect(animation);
				}
			}
		}
		if (_animator != null)
		{
			_animator.speed = 1f;
		}
		
		_isInstantAnimating = false;
		// Reported again here because Initialized has just turned true.
		SafariManager.CheckLoadComplete();
	}
	
	private void instantPlayUpgradeAnimation(Animator animator, string animName)
	{
		if (animator != null && animator.HasState (0, Animator.StringToHash (animName)))
		{
			// Layer -1 plays the first state with this name on any layer, at normalized time 1,
			// its last frame. The Update applies that pose immediately.
			animator.Play(animName, -1, 1f);
			animator.Update (Time.deltaTime);
		}
	}

	void OnDestroy()
	{
		// Pending delayed calls are cancelled and terrain material updating is stopped, in case
		// the object is destroyed mid-animation.
		Util.CancelInvoke(this, playUpgradeAnimation);
		Util.CancelInvoke(this, stopTerrainMaterialUpdate);
		Util.CancelInvoke(this, playSceneryUpgradeAnimation);
		Util.CancelInvoke(this, HideAnimatedMesh);
		
		stopTerrainMaterialUpdate();
		WorldEventManager.UnRegisterForEvent(WorldEventType.ACHIEVEMENT_CHECK, nodeRefresh);
		// Also cancels the LeanTween delayed calls and scale tweens created on this object.
		LeanTween.cancel(gameObject);
	}
}
