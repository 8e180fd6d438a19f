/*
 * Drives one animal model's animation, movement tweens, particle effects, hat and tutorial
 * bubbles, either in a safari park or outside it. Awake gathers the Animation, sound, wandering
 * and effects components and the "body" child. Init loads the animal's data by ID and decides
 * safari mode from whether a scenery controller is passed. In safari mode it registers world-event
 * handlers, sets up wandering, may create a hunger controller, and stages an entrance or intro
 * offset. The private CurState property ties animation state to wandering, and many actions are
 * LeanTween or Util.Invoke chains that end in GoIdle. OnDestroy cancels timers and tweens and
 * unregisters the event handlers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Expects a legacy Animation on this object or a child; nearly every animation method does nothing
/// when none was found.
/// </summary>
public class AnimalController : MonoBehaviour
{
	public AnimalController()
	{
	}

	/// <summary>
	/// The setter acts only on a real change. In safari mode, entering Idle resumes wandering and
	/// leaving Idle pauses it; transitions between two non-idle states, such as Turning to Moving,
	/// leave wandering alone. Awake adds a Wandering component when none exists, so the else branch
	/// is mainly the non-safari case. There, any change replays the idle clip, even when the new
	/// state is Interact or Moving; callers then override it with their own Play or CrossFade.
	/// </summary>
	private AnimalController.AnimalState CurState
	{
		get
		{
			return this._state;
		}
		set
		{
			if (this._state != value)
			{
				if (this._wander != null && this._isSafari)
				{
					if (value == AnimalController.AnimalState.Idle)
					{
						this._wander.ResumeWandering();
					}
					else if (this._state == AnimalController.AnimalState.Idle)
					{
						this._wander.PauseWandering();
					}
				}
				else
				{
					this.playIdle();
				}
			}
			this._state = value;
		}
	}

	/// <summary>
	/// Looks for the Animation on this object first and then on children. Only an Animation found
	/// on a child is set to AlwaysAnimate, so it keeps playing while off-screen.
	/// </summary>
	private void Awake()
	{
		this._animator = base.gameObject.GetComponent<Animation>();
		if (this._animator == null)
		{
			this._animator = base.gameObject.GetComponentInChildren<Animation>();
			if (this._animator != null)
			{
				this._animator.cullingType = AnimationCullingType.AlwaysAnimate;
			}
		}
		this._sfx = base.gameObject.GetComponent<AnimalSFX>();
		this._wander = base.gameObject.GetComponent<Wandering>();
		if (this._wander == null)
		{
			this._wander = base.gameObject.AddComponent<Wandering>();
		}
		this._animalEffects = base.gameObject.GetComponent<AnimalEffects>();
		// Effects are positioned on the "body" child. When it is missing this only warns, and
		// GetBodyTransform returns null from then on.
		this._body = Util.FindChildRecursive(base.gameObject, "body");
		if (this._body == null)
		{
			Log.Warning(this, "Could not find body node for map animal " + base.gameObject.name);
		}
	}

	/// <summary>
	/// Each frame moves the selection effect onto the body's position, height included, so it
	/// follows wandering and tweens.
	/// </summary>
	public void Update()
	{
		if (this._currentlySelectedEffect != null)
		{
			this.ConstrainToBody(this._currentlySelectedEffect.transform, true);
		}
	}

	/// <summary>
	/// Takes X and Z from the body. Y comes from the body only when constrainY is set and otherwise
	/// stays at the effect's own height. Does nothing without a body.
	/// </summary>
	private void ConstrainToBody(Transform effectTransform, bool constrainY)
	{
		Transform bodyTransform = this.GetBodyTransform();
		if (bodyTransform != null)
		{
			float y = effectTransform.position.y;
			if (constrainY)
			{
				y = bodyTransform.position.y;
			}
			effectTransform.position = new Vector3(bodyTransform.position.x, y, bodyTransform.position.z);
		}
	}

	/// <summary>
	/// Every time the object is re-enabled, the idle clip restarts instead of keeping whatever clip
	/// was last playing.
	/// </summary>
	private void OnEnable()
	{
		this.playIdle();
	}

	/// <summary>
	/// Does nothing for a null or empty ID. Safari mode is decided only by whether sceneryRef is
	/// non-null. Init ends by setting CurState to Idle, which in safari mode starts wandering.
	/// </summary>
	public void Init(string animalID, bool justUnlocked = false, SafariSceneryController sceneryRef = null, float delay = 0.1f, bool isIdleRandomized = false, bool isPlayerMapAnimal = false)
	{
		if (!string.IsNullOrEmpty(animalID))
		{
			this._data = AnimalConfig.instance.GetAnimal(animalID);
			this._isSafari = (sceneryRef != null);
			this._isUnlockSequence = false;
			this._isIdleRandomized = isIdleRandomized;
			this._isPlayerMapAnimal = isPlayerMapAnimal;
			// Only the lion, and only until tutorial "GameIntro-20" is done, shows or hides the
			// tutorial speech bubble on tutorial events. The bubble appears at once if a tutorial
			// is already playing.
			if (animalID.Equals("animalLion") && !PlayerState.IsTutorialCompleted("GameIntro-20"))
			{
				WorldEventManager.RegisterForEvent(WorldEventType.TUTORIAL_COMPLETED, new Action<object>(this.SpeechHide));
				WorldEventManager.RegisterForEvent(WorldEventType.TUTORIAL_PLAYED, new Action<object>(this.SpeechShow));
				if (TutorialManager.IsPlayingTutorial())
				{
					this.SpeechShow(null);
				}
			}
			if (this._isSafari)
			{
				if (sceneryRef != null)
				{
					this._sceneryRef = sceneryRef;
				}
				// Records the placed world position before any entrance or intro offset.
				// PlayFTUEIntro and UnlockAnimal tween back to this point.
				this._origPos = base.transform.position;
				// Hunger is tracked only when data exists, the intro tutorial is complete, card
				// mode is on, and the player's highest completed level reaches the configured
				// requirement.
				if (this._data != null && PlayerState.IsTutorialCompleted("GameIntro-20") && GameConfig.instance.Mode.CardsEnabled && PlayerState.MaxLevelCompleted >= GameConfig.instance.AnimalLevel.LevelRequirement)
				{
					this._animalHunger = new AnimalHunger(this._data);
					if (this._animalHunger != null)
					{
						GameObject gameObject = Resources.Load("Prefabs/AnimalHungerController") as GameObject;
						if (gameObject != null)
						{
							GameObject hungerObj = UnityEngine.Object.Instantiate<GameObject>(gameObject);
							if (hungerObj != null)
							{
								// The hunger prefab is parented under the animal with unit scale
								// and zero local offset, so it moves with the animal.
								hungerObj.transform.SetParent(base.transform);
								hungerObj.transform.localScale = Vector3.one;
								hungerObj.transform.localPosition = Vector3.zero;
								this._animalHungryController = hungerObj.GetComponent<AnimalHungerController>();
								if (this._animalHungryController != null)
								{
									this._animalHungryController.Init(this, this._animalHunger, this._sceneryRef, this._data.BubblePosition);
								}
							}
						}
					}
				}
				// These three handlers are registered only in safari mode. OnDestroy unregisters
				// them in every case.
				WorldEventManager.RegisterForEvent(WorldEventType.FOCUS_ANIMAL, new Action<object>(this.OnAnimalFocus));
				WorldEventManager.RegisterForEvent(WorldEventType.ANIMAL_FAVORITED, new Action<object>(this.AnimalFavorited));
				WorldEventManager.RegisterForEvent(WorldEventType.ANIMAL_SELECTED, new Action<object>(this.AnimalSelected));
				this.UpdateAppearance(animalID, PlayerState.GetFavoriteHat(animalID), false, false);
				// Wander radius and speed are copied from data only when the animal can wander.
				// Otherwise the Wandering settings are left untouched and no idle or wander
				// callbacks are hooked up.
				if (this._wander != null && this._data != null && this._data.CanWander)
				{
					this._wander.WanderRadius = this._data.WanderRadius;
					this._wander.WanderUnitsPerSecond = this._data.Speed;
					this._wander.IdleEvent.Register(new Action(this.onIdle));
					this._wander.WanderEvent.Register(new Action(this.onWander));
				}
				// Before the first intro tutorial, the animal is shifted 15 units back on X and Z
				// and later walks back to _origPos. For example, local (3,0,4) becomes
				// (-12,0,-11).
				if (!PlayerState.IsTutorialCompleted("GameIntro-1"))
				{
					base.transform.localPosition = new Vector3(base.transform.localPosition.x - 15f, base.transform.localPosition.y, base.transform.localPosition.z - 15f);
					Util.Invoke(this, new Action(this.PlayFTUEIntro), delay);
				}
				// Entrance offsets are later undone by UnlockAnimal's tween to _origPos.
				// WalkFromLeft moves +15 X and +10 Z, WalkFromRight moves -15 X and +10 Z,
				// FallDown raises the animal 15, and RiseUp sinks it 5. Any other entrance type
				// keeps the position.
				if (justUnlocked)
				{
					switch (this._data.SafariEntrance)
					{
					case AnimalData.AnimalEntranceType.WalkFromLeft:
						base.transform.localPosition = new Vector3(base.transform.localPosition.x + 15f, base.transform.localPosition.y, base.transform.localPosition.z + 10f);
						break;
					case AnimalData.AnimalEntranceType.WalkFromRight:
						base.transform.localPosition = new Vector3(base.transform.localPosition.x - 15f, base.transform.localPosition.y, base.transform.localPosition.z + 10f);
						break;
					case AnimalData.AnimalEntranceType.FallDown:
						base.transform.localPosition = new Vector3(base.transform.localPosition.x, base.transform.localPosition.y + 15f, base.transform.localPosition.z);
						break;
					case AnimalData.AnimalEntranceType.RiseUp:
						base.transform.localPosition = new Vector3(base.transform.localPosition.x, base.transform.localPosition.y - 5f, base.transform.localPosition.z);
						break;
					}
					Util.Invoke(this, new Action(this.UnlockAnimal), delay);
				}
			}
			// The renderer array is gathered in both modes, only here, and GetMeshRenderers
			// returns it.
			this._meshRenderers = base.GetComponentsInChildren<SkinnedMeshRenderer>();
			// _state starts as None, so the first Init always passes the setter's change check.
			this.CurState = AnimalController.AnimalState.Idle;
		}
	}

	/// <summary>
	/// param must be a boxed bool, or the cast throws. The favorite sprite is hidden while this
	/// animal is focused (true) and shown otherwise.
	/// </summary>
	private void OnAnimalFocus(object param)
	{
		bool flag = (bool)param;
		this.ShowFavoriteSprite(!flag);
	}

	/// <summary>
	/// Falls back to 1 second when no data is loaded.
	/// </summary>
	public float GetTokenSpawnDelay()
	{
		float result = 1f;
		if (this._data != null)
		{
			result = this._data.InteractTokenSpawnDelay;
		}
		return result;
	}

	/// <summary>
	/// Only resets the flag, so the next TransitionAnimalOut(true) scales the animal back in.
	/// Nothing visual happens here.
	/// </summary>
	public void PlayerAnimalChanged()
	{
		this._isAnimalInView = false;
	}

	/// <summary>
	/// Without data the result is a new empty list; otherwise it is whatever the data returns.
	/// </summary>
	public List<BlockTypes> GetBoosters()
	{
		List<BlockTypes> result = new List<BlockTypes>();
		if (this._data != null)
		{
			result = this._data.GetBoosters();
		}
		return result;
	}

	public RarityType GetAnimalRarity()
	{
		RarityType result = RarityType.Common;
		if (this._data != null)
		{
			result = this._data.AnimalRarity;
		}
		return result;
	}

	public Transform GetBodyTransform()
	{
		Transform result = null;
		if (this._body != null)
		{
			result = this._body.transform;
		}
		return result;
	}

	public SkinnedMeshRenderer[] GetMeshRenderers()
	{
		return this._meshRenderers;
	}

	public void SetOrthographicMaterials()
	{
		this._orthographicMaterialsAssigned = true;
		this.AssignAnimalOrthographicMaterials(base.gameObject);
	}

	/// <summary>
	/// Scales the whole object to 1 (in) or 0 (out) over 0.3 s, because Convert.ToSingle turns true
	/// into 1 and false into 0. Scaling in waits 0.3 s and uses easeOutBack; scaling out starts at
	/// once with easeInBack. Any scenery interaction is stopped first, even when no scale change
	/// follows.
	/// </summary>
	public void TransitionAnimalOut(bool inToView, bool isMapAnimal = false)
	{
		if (this._sceneryRef != null)
		{
			this._sceneryRef.StopInteract();
		}
		// Skipped when already in the requested state. _isAnimalInView changes only when the tween
		// completes, so calls made while it runs still see the old value.
		if (inToView != this._isAnimalInView)
		{
			LeanTweenType ease = LeanTweenType.easeInBack;
			float delay = 0f;
			if (inToView)
			{
				ease = LeanTweenType.easeOutBack;
				delay = 0.3f;
			}
			LeanTween.scale(base.gameObject, Vector3.one * Convert.ToSingle(inToView), 0.3f).setEase(ease).setDelay(delay).setOnComplete(delegate()
			{
				this._isAnimalInView = inToView;
				// Map animals clear the local player's off-screen flag; other animals return to
				// idle. Both cases then announce they are ready for update.
				if (isMapAnimal)
				{
					if (PlayerManager.LocalPlayer != null)
					{
						PlayerManager.LocalPlayer.IsMapAnimalOffScreen = false;
					}
				}
				else
				{
					this.GoIdle();
				}
				WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_READY_FOR_UPDATE, null);
			});
		}
	}

	/// <summary>
	/// param is ignored. The favorite plays a one-off interact when the camera is parked and no
	/// interaction is running; otherwise it scales out if visible. Every other animal scales back
	/// in if hidden.
	/// </summary>
	private void AnimalFavorited(object param)
	{
		if (this._data != null)
		{
			if (this._data.Name.Equals(PlayerState.GetFavoriteCreature()))
			{
				if (CameraManager.IsParked)
				{
					if (!this._playingInteract)
					{
						this.ForceInteract(true);
					}
				}
				else if (this._isAnimalInView)
				{
					this.TransitionAnimalOut(false, false);
				}
			}
			else if (!this._isAnimalInView)
			{
				this.TransitionAnimalOut(true, false);
			}
		}
	}

	/// <summary>
	/// param is the selected animal's name. Any previous selection effect is destroyed first, so
	/// each animal carries at most one, and a new one is made only on a name match.
	/// </summary>
	private void AnimalSelected(object param)
	{
		string selectedName = (string)param;
		if (this._currentlySelectedEffect != null)
		{
			UnityEngine.Object.Destroy(this._currentlySelectedEffect.gameObject);
			this._currentlySelectedEffect = null;
		}
		if (this._data != null && this._data.Name.Equals(selectedName))
		{
			this._currentlySelectedEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.AnimalCurrentlySelectedEffect, base.transform.position, default(Quaternion), -1f);
		}
	}

	/// <summary>
	/// Returns how long the caller should wait: 0.8 plus the scenery-interact clip length, or 0
	/// when the clip is missing or an interaction is already running. The 0.8 equals the turn, move
	/// and end-turn tweens (0.2 + 0.5 + 0.1). For example, a 2.2 s clip returns 3.0.
	/// </summary>
	public float SceneryInteract()
	{
		float num = 0f;
		if (this._animator != null && this._animator[AnimalConfig.instance.SafariSceneryInteractAnim] != null)
		{
			num = 0.8f + this._animator[AnimalConfig.instance.SafariSceneryInteractAnim].length;
		}
		if (!this._playingInteract)
		{
			// Stays set until GoIdle runs, which blocks re-entry from taps and feeding.
			this._playingInteract = true;
			this.CurState = AnimalController.AnimalState.Interact;
			if (this._sceneryRef != null && this._sceneryRef.InteractLocator != null)
			{
				Quaternion quaternion = Quaternion.identity;
				// Guarded because LookRotation has no direction to use when the animal already
				// stands on the locator; identity is kept in that case.
				if (this._sceneryRef.InteractLocator.transform.position - base.transform.position != Vector3.zero)
				{
					quaternion = Quaternion.LookRotation(this._sceneryRef.InteractLocator.transform.position - base.transform.position);
				}
				this.Turn(0.2f);
				// Chain: face the locator, walk onto it in 0.5 s, match its rotation in 0.1 s,
				// then play the animal's interaction and the scenery's own.
				LeanTween.rotate(base.gameObject, quaternion.eulerAngles, 0.2f).setEase(LeanTweenType.linear).setOnComplete(delegate()
				{
					this.ForceWalk(true);
					LeanTween.move(base.gameObject, this._sceneryRef.InteractLocator.transform.position, 0.5f).setOnComplete(delegate()
					{
						this.Turn(0.1f);
						LeanTween.rotate(base.gameObject, this._sceneryRef.InteractLocator.transform.eulerAngles, 0.1f).setOnComplete(delegate()
						{
							this.GoSceneryInteract();
							if (this._sceneryRef != null)
							{
								this._sceneryRef.PlayInteract();
							}
						});
					});
				});
			}
			else
			{
				// Without a scenery locator the interaction plays in place.
				this.GoSceneryInteract();
			}
		}
		else
		{
			num = 0f;
		}
		return num;
	}

	/// <summary>
	/// Plays the interact sound with the data's delay and crossfades the scenery clip. GoIdle is
	/// scheduled 0.33 s before the clip ends. Animals without that clip fall back to ForceInteract,
	/// which schedules its own GoIdle. Park effects play even when there is no animator.
	/// </summary>
	private void GoSceneryInteract()
	{
		if (this._animator != null)
		{
			if (this._data != null && this._sfx != null)
			{
				this._sfx.PlaySafariInteract(this._data.AudioSafariInteractDelay);
			}
			if (this._animator[AnimalConfig.instance.SafariSceneryInteractAnim] != null)
			{
				this._animator.CrossFade(AnimalConfig.instance.SafariSceneryInteractAnim);
				float num = this._animator[AnimalConfig.instance.SafariSceneryInteractAnim].length - 0.33f;
				Util.Invoke(this, new Action(this.GoIdle), num);
			}
			else
			{
				this.ForceInteract(true);
			}
		}
		if (this._animalEffects != null)
		{
			this._animalEffects.PlaySafariParkInteractEffects();
		}
	}

	/// <summary>
	/// Hats are spawned through AssetLoader, so they are despawned through it rather than
	/// destroyed.
	/// </summary>
	public void RemoveHat()
	{
		if (this._currentHat != null)
		{
			AssetLoader.Despawn(base.gameObject, this._currentHat.gameObject);
			this._currentHat = null;
		}
	}

	public bool IsWearingHat()
	{
		return this._currentHat != null;
	}

	public void LoadHatFromAnimalName(string animalName)
	{
		if (!string.IsNullOrEmpty(animalName))
		{
			string favoriteHat = PlayerState.GetFavoriteHat(animalName);
			this.UpdateAppearance(animalName, favoriteHat, false, false);
		}
	}

	/// <summary>
	/// Reloads the data by name and hides the "Special_Prop_01" child if it exists.
	/// </summary>
	public void UpdateAppearance(string animalName, string hatName = null, bool isFriendsAnimal = false, bool specialPropEnabled = false)
	{
		this._data = AnimalConfig.instance.GetAnimal(animalName);
		GameObject gameObject = Util.FindChildRecursive(base.gameObject, "Special_Prop_01");
		if (gameObject != null)
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Returns the zero vector when the animal has no hat locator.
	/// </summary>
	public Vector3 GetHatLocatorPosition()
	{
		Vector3 result = default(Vector3);
		GameObject hatLocator = this.GetHatLocator();
		if (hatLocator != null)
		{
			result = hatLocator.transform.position;
		}
		return result;
	}

	/// <summary>
	/// A null or empty name becomes "hatNone", which means no hat. The current hat is always
	/// removed first. The spawn is asynchronous, and NewHatSet attaches the result.
	/// </summary>
	public void LoadHat(string hatName = null)
	{
		if (string.IsNullOrEmpty(hatName))
		{
			hatName = "hatNone";
		}
		this.RemoveHat();
		if (!string.IsNullOrEmpty(hatName) && this._currentHat == null && !hatName.Equals("hatNone"))
		{
			HatData hat = ServiceManager.GachaService.GetHat(hatName);
			if (hat != null)
			{
				GameObject gameObject = Util.FindChildRecursive(base.gameObject, "hat_locator");
				if (!string.IsNullOrEmpty(hat.PrefabName))
				{
					if (gameObject != null)
					{
						// The locator must exist before spawning; otherwise only a warning is
						// logged.
						AssetLoader.Spawn<WorldAnimalLoader>(base.gameObject, hat.PrefabName, new AssetLoader.SpawnCB(this.NewHatSet));
					}
					else
					{
						Log.Warning(this, "Hat locator not found!");
					}
				}
				else
				{
					Log.Warning(this, "Hat Prefab name was empty");
				}
			}
		}
	}

	/// <summary>
	/// A friend's animal shows the prop only when specialPropEnabled is set. The player's own
	/// animal shows it when that prop is unlocked and marked as special.
	/// </summary>
	private void loadSpecialProp(string animalName, bool isFriendsAnimal, bool specialPropEnabled)
	{
		bool active = false;
		if (isFriendsAnimal && specialPropEnabled)
		{
			active = true;
		}
		else if (!isFriendsAnimal)
		{
			bool flag = PlayerState.IsAnimalSpecificHatUnlocked(animalName, "Special_Prop_01");
			active = (flag && PlayerState.IsSpecialProp(animalName));
		}
		if (base.gameObject != null)
		{
			GameObject gameObject = Util.FindChildRecursive(base.gameObject, "Special_Prop_01");
			if (gameObject != null)
			{
				gameObject.SetActive(active);
			}
		}
	}

	/// <summary>
	/// `this != null` uses Unity's overloaded equality, so a hat that arrives after this controller
	/// was destroyed is ignored.
	/// </summary>
	private void NewHatSet(GameObject hat)
	{
		if (this != null && hat != null)
		{
			this._currentHat = hat;
			GameObject hatLocator = this.GetHatLocator();
			if (hatLocator != null)
			{
				// The hat takes the animal's layer, is reset onto the locator, and gets
				// orthographic materials if SetOrthographicMaterials ran earlier. This makes the
				// order of the two calls irrelevant.
				Util.SetLayerAll(hat, base.gameObject.layer);
				hat.transform.SetParent(hatLocator.transform);
				Util.ResetTransformLocal(hat);
				if (this._orthographicMaterialsAssigned)
				{
					this.AssignAnimalOrthographicMaterials(hat);
				}
			}
		}
	}

	private void AssignAnimalOrthographicMaterials(GameObject currentObject)
	{
		// Only the given object's own MeshMaterialController is used; children are not searched.
		MeshMaterialController component = currentObject.GetComponent<MeshMaterialController>();
		if (component != null)
		{
			component.AssignOrthographicMaterial();
		}
		else
		{
			Log.Warning(this, "No MeshMaterial script assigned to " + currentObject.name);
		}
	}

	public void AssignSilhouetteMaterial()
	{
		MeshMaterialController component = base.GetComponent<MeshMaterialController>();
		if (component != null && GameResourceManager.instance != null && GameResourceManager.instance.SilhouetteMaterial != null)
		{
			// Each call assigns a fresh copy of the shared silhouette material, not the asset
			// itself.
			Material material = UnityEngine.Object.Instantiate<Material>(GameResourceManager.instance.SilhouetteMaterial);
			if (material != null)
			{
				component.AssignExternalMat(material, false);
			}
		}
	}

	private GameObject GetHatLocator()
	{
		return Util.FindChildRecursive(base.gameObject, "hat_locator");
	}

	/// <summary>
	/// After 1 s the animal faces and walks to _origPos over 1.5 s with easeOutQuad. On arrival it
	/// resets the wander origin there, shows letterboxing, plays the tap sound and interact clip,
	/// and starts tutorial "GameIntro-1". After 1.667 s it turns forward.
	/// </summary>
	private void PlayFTUEIntro()
	{
		LeanTween.delayedCall(base.gameObject, 1f, delegate()
		{
			base.transform.LookAt(this._origPos);
			this.ForceWalk(true);
			LeanTween.move(base.gameObject, this._origPos, 1.5f).setEase(LeanTweenType.easeOutQuad).setOnComplete(delegate()
			{
				if (this._wander != null)
				{
					this._wander.Origin = base.transform.position;
				}
				MenuManager.PushMenu("LetterBoxingMenu", true);
				SoundManager.PlaySFX("lion_tap");
				this.PlayAnim(AnimalConfig.instance.InteractAnim);
				LeanTween.delayedCall(base.gameObject, 1.667f, new Action(this.InteractMenuOpened));
				TutorialManager.instance.PlayTutorial("GameIntro-1", false, true);
			});
		});
	}

	/// <summary>
	/// _collected makes this run once per controller. Unlocking pauses wandering in safari mode,
	/// and _isUnlockSequence blocks taps until PostAnimalUnlock. The hunger tracker is fed as part
	/// of the unlock.
	/// </summary>
	public void UnlockAnimal()
	{
		if (!this._collected)
		{
			this._collected = true;
			this._isUnlockSequence = true;
			this.CurState = AnimalController.AnimalState.Unlocking;
			PlayerState.UnlockAnimal(this._data.Name);
			float num = 2f;
			WorldEventManager.TriggerEvent(WorldEventType.DIALOG_SEQUENCE_ENDED, null);
			if (this._animalHunger != null)
			{
				this._animalHunger.Feed();
			}
			// Walking entrances take 2 s with easeOutQuad. FallDown drops linearly in 0.5 s, then
			// raises dust. RiseUp spawns the emerge effect and rises over 3.5 s. Each raises
			// ANIMAL_ENTERED_PARK with this controller. Other entrance types get neither a tween
			// nor the event.
			switch (this._data.SafariEntrance)
			{
			case AnimalData.AnimalEntranceType.WalkFromLeft:
			case AnimalData.AnimalEntranceType.WalkFromRight:
				base.transform.LookAt(this._origPos);
				this.ForceWalk(true);
				LeanTween.move(base.gameObject, this._origPos, num).setEase(LeanTweenType.easeOutQuad).setOnComplete(delegate()
				{
					WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_ENTERED_PARK, this);
				});
				break;
			case AnimalData.AnimalEntranceType.FallDown:
				LeanTween.move(base.gameObject, this._origPos, 0.5f).setEase(LeanTweenType.linear).setOnComplete(delegate()
				{
					ParticleManager.instance.CreateEffect(ParticleManager.instance.SafariWorldDustEffect, base.transform.position, default(Quaternion), -1f);
					WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_ENTERED_PARK, this);
				});
				break;
			case AnimalData.AnimalEntranceType.RiseUp:
				ParticleManager.instance.CreateEffect(ParticleManager.instance.SafariAnimalEmergeEffect, this._origPos, default(Quaternion), -1f);
				LeanTween.move(base.gameObject, this._origPos, 3.5f).setEase(LeanTweenType.easeOutCubic).setOnComplete(delegate()
				{
					WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_ENTERED_PARK, this);
				});
				break;
			}
		}
	}

	/// <summary>
	/// Moves the wander origin to where the entrance ended, clears the reward screen and re-enables
	/// taps.
	/// </summary>
	public void PostAnimalUnlock()
	{
		if (this._wander != null)
		{
			this._wander.Origin = base.transform.position;
		}
		if (ParkController.instance != null)
		{
			ParkController.instance.ClearRewardScreen();
		}
		this._isUnlockSequence = false;
	}

	private void OnRewardDismissed(object param = null)
	{
		this.MoveCameraToOrigin();
	}

	/// <summary>
	/// Returns the park camera to its origin over 0.3 s.
	/// </summary>
	private void MoveCameraToOrigin()
	{
		if (ParkController.instance != null)
		{
			ParkController.instance.MoveCameraToOrigin(0.3f, 0f, null);
		}
	}

	/// <summary>
	/// Sets Moving and crossfades the walk clip; the duration is not used here.
	/// </summary>
	public void WalkToNextLevel(float duration)
	{
		if (this._animator != null)
		{
			this.CurState = AnimalController.AnimalState.Moving;
			this._animator.CrossFade(AnimalConfig.instance.WalkAnim);
		}
	}

	/// <summary>
	/// Only sets Turning and crossfades the turn clip. The caller supplies the rotation tween.
	/// </summary>
	public void Turn(float duration)
	{
		if (this._animator != null)
		{
			this.CurState = AnimalController.AnimalState.Turning;
			this._animator.CrossFade(AnimalConfig.instance.TurnAnim);
		}
	}

	/// <summary>
	/// Clearing the flag lets SceneryInteract and safari taps start a new interaction. In safari
	/// mode, Idle also resumes wandering.
	/// </summary>
	public void GoIdle()
	{
		this._playingInteract = false;
		this.CurState = AnimalController.AnimalState.Idle;
	}

	public bool IsIdle()
	{
		return this.CurState == AnimalController.AnimalState.Idle;
	}

	/// <summary>
	/// Callback from the Wandering component when it stops moving.
	/// </summary>
	private void onIdle()
	{
		this.playIdle();
	}

	/// <summary>
	/// Callback from the Wandering component when it starts moving.
	/// </summary>
	private void onWander()
	{
		if (this._animator != null)
		{
			this._animator.CrossFade(AnimalConfig.instance.WalkAnim);
		}
	}

	/// <summary>
	/// The data's special idle replaces the generic one only in safari mode and only when the
	/// animator has that clip. A randomized idle starts at a random normalized time between 0 and
	/// 1, so animals sharing a clip start at different points.
	/// </summary>
	private void playIdle()
	{
		if (this._animator != null)
		{
			string text = AnimalConfig.instance.IdleAnim;
			if (this._isSafari && this._data != null && !string.IsNullOrEmpty(this._data.SafariSpecialIdleName) && this._animator[this._data.SafariSpecialIdleName] != null)
			{
				text = this._data.SafariSpecialIdleName;
			}
			if (!string.IsNullOrEmpty(text))
			{
				if (this._isIdleRandomized)
				{
					this._animator[text].normalizedTime = UnityEngine.Random.value;
				}
				this._animator.CrossFade(text);
			}
		}
	}

	public void SetIdleRandomized(bool flag)
	{
		this._isIdleRandomized = flag;
		this.playIdle();
	}

	/// <summary>
	/// Crossfades the generic idle with no special idle and no randomization.
	/// </summary>
	private void playTotem()
	{
		if (this._animator != null)
		{
			this._animator.CrossFade(AnimalConfig.instance.IdleAnim);
		}
	}

	/// <summary>
	/// Self-rescheduling loop. It waits 1–4 s and plays the idle sound only if the game is in the
	/// world with the full HUD. The next call comes after that wait plus 18–24 s; for example 2.5 +
	/// 20 = 22.5 s. The loop keeps running when the conditions fail, until StopIdleSound cancels
	/// it.
	/// </summary>
	public void PlayIdleSound()
	{
		float num = UnityEngine.Random.Range(1f, 4f);
		if (this._data != null && GameManager.State == GameState.WORLD && GameManager.HUDState == HUDState.ALL)
		{
			LeanTween.delayedCall(base.gameObject, num, delegate()
			{
				if (this._sfx != null)
				{
					this._sfx.PlayIdle(0f);
				}
			});
		}
		Util.Invoke(this, new Action(this.PlayIdleSound), num + UnityEngine.Random.Range(18f, 24f));
	}

	public void StopIdleSound()
	{
		if (this._data != null)
		{
			if (this._sfx != null)
			{
				this._sfx.Stop();
			}
			// Only the pending PlayIdleSound timer is cancelled, and only when data is loaded.
			Util.CancelInvoke(this, new Action(this.PlayIdleSound));
		}
	}

	/// <summary>
	/// Freezing cancels any pending GoIdle and restarts idle, then stops all clips 0.1 s later,
	/// which holds an early idle pose. Frozen blocks OnTouchDown. Unfreezing sets None rather than
	/// Idle, so wandering is not resumed.
	/// </summary>
	public void SetFrozen(bool frozen)
	{
		if (frozen)
		{
			this.CurState = AnimalController.AnimalState.Frozen;
			Util.CancelInvoke(this, new Action(this.GoIdle));
			if (this._animator != null)
			{
				this._animator.Stop();
				this.playIdle();
				Util.Invoke(this, new Action(this.StopAnims), 0.1f);
			}
		}
		else
		{
			Util.CancelInvoke(this, new Action(this.StopAnims));
			this.CurState = AnimalController.AnimalState.None;
		}
	}

	private void StopAnims()
	{
		if (this._animator != null)
		{
			this._animator.Stop();
		}
	}

	/// <summary>
	/// Ignored without data or animator, while a game board is shown, when frozen, or during an
	/// unlock. While a safari interaction runs, a tap falls through to the later branches, which
	/// usually only replay the tap sound.
	/// </summary>
	public void OnTouchDown()
	{
		if (this._data != null && BoardUtil.BoardView == null && this._animator != null && this.CurState != AnimalController.AnimalState.Frozen && !this._isUnlockSequence)
		{
			if (this._isSafari && !this._playingInteract)
			{
				if (this._sfx != null)
				{
					this._sfx.Stop();
					this._sfx.PlayTap(0f);
				}
				this.SceneryInteract();
				this.ZoomOnAnimalInteract();
			}
			else if (this._isPlayerMapAnimal && PlayerState.MaxLevelCompleted >= GameConfig.instance.WinStreakEarlyLevel && GameConfig.instance.Mode.MapAnimalGoesToStreak && GameManager.ActionFSM.IsEmpty())
			{
				GameManager.ActionFSM.Chain(new ActionMultiTaskMenu(MultiTaskMenu.ContentType.ANIMALS, false));
				GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
				GameManager.ActionFSM.PushChain(true);
			}
			else if (this._sfx != null)
			{
				this._sfx.Stop();
				this._sfx.PlayTap(0f);
			}
		}
	}

	/// <summary>
	/// Zooms only when the toggle is on, the current park is complete, and a scenery interact clip
	/// exists, and only if the park is not already showing an interaction. It locks the camera and
	/// hides the HUD and map UI. All of this is restored after the same 0.8 s plus clip length that
	/// SceneryInteract returns.
	/// </summary>
	private void ZoomOnAnimalInteract()
	{
		if (GameConfig.instance.Cam.ToggleAnimalZoom && SafariManager.CurrentData != null && SafariManager.IsParkComplete(SafariManager.CurrentData.Name) && this._sceneryRef != null && this._animator != null && this._animator[AnimalConfig.instance.SafariSceneryInteractAnim] != null && ParkController.instance != null && !ParkController.instance.IsPlayingInteract())
		{
			ParkController.instance.SetPlayingInteract(true, this);
			GameManager.HUDState = HUDState.NONE;
			CameraManager.Lock(true);
			TrackManager.ShowMapNodeUI(false);
			this._sceneryRef.ZoomOnAnimalTap();
			float num = 0.8f + this._animator[AnimalConfig.instance.SafariSceneryInteractAnim].length;
			LeanTween.delayedCall(base.gameObject, num, delegate()
			{
				if (ParkController.instance != null)
				{
					CameraManager.Lock(false);
					GameManager.HUDState = HUDState.ALL;
					TrackManager.ShowMapNodeUI(true);
					ParkController.instance.MoveCameraToOrigin(0.5f, 0f, null);
					ParkController.instance.SetPlayingInteract(false, null);
				}
			});
		}
	}

	/// <summary>
	/// Cancels every LeanTween on this object, not only the zoom: interaction moves, entrances and
	/// animation sequences stop too.
	/// </summary>
	public void CancelZoomInteract()
	{
		LeanTween.cancel(base.gameObject);
	}

	/// <summary>
	/// Non-interactive taps count only during the meter-filled, hint or safari-outro tutorials.
	/// </summary>
	public void OnTouchDown_NonInteractive()
	{
		if (TutorialManager.IsPlayingTutorial() && (TutorialManager.IsPlayingMeterFilledTutorial() || TutorialManager.IsPlayingHintTutorial() || TutorialManager.IsPlayingSafariOutro(false)))
		{
			this.OnTouchDown();
		}
	}

	/// <summary>
	/// Does nothing when no hunger tracker was created. Otherwise it resets the token counter,
	/// notifies the hunger bubble and plays the scenery interaction.
	/// </summary>
	public void FeedAnimal()
	{
		if (this._animalHunger != null)
		{
			this._currentTokensSpawned = 0;
			SoundManager.PlaySFX("feed_animal");
			this._animalHunger.Feed();
			if (this._animalHungryController != null)
			{
				this._animalHungryController.AnimalFed();
			}
			this.SceneryInteract();
		}
	}

	/// <summary>
	/// Only the player's favorite animal toggles the shared "SafariFavorite" menu.
	/// </summary>
	private void ShowFavoriteSprite(bool show = true)
	{
		if (this._data != null && this._data.Name.Equals(PlayerState.GetFavoriteCreature()))
		{
			GameObject menu = MenuManager.GetMenu("SafariFavorite");
			if (menu != null)
			{
				menu.SetActive(show);
			}
		}
	}

	/// <summary>
	/// Uses the _rankUpCost stored by the last CanRankUp call, so CanRankUp must run first.
	/// Otherwise the increment and the analytics see a stale or zero cost. The rotation is reset to
	/// identity, and the menu is pushed only if it is not already open.
	/// </summary>
	public void RankUp()
	{
		if (this._data != null && this._sceneryRef != null)
		{
			this.CurState = AnimalController.AnimalState.RankUp;
			base.transform.rotation = Quaternion.identity;
			if (MenuManager.GetMenu("AnimalRankUpMenu") == null)
			{
				GameObject gameObject = MenuManager.PushMenu("AnimalRankUpMenu", true);
				if (gameObject != null)
				{
					AnimalRankUpMenuController component = gameObject.GetComponent<AnimalRankUpMenuController>();
					if (component != null)
					{
						component.Init(this, this._data.Name);
					}
				}
			}
			PlayerState.IncrementAnimalRank(this._data.Name, this._rankUpCost);
			ServiceManager.Analytics.GameItemBuy("Tokens_" + this._data.Name, this._rankUpCost, PlayerState.GetAnimalCardCount(this._data.Name), this._data.Name + "_rank_" + PlayerState.GetAnimalRank(this._data.Name), this._rankUpCost, PlayerState.GetAnimalCardCount(this._data.Name), "RankUp");
		}
	}

	/// <summary>
	/// Raising starts the rank-up effects. Lowering stops them and raises dust 1.25 s later.
	/// </summary>
	public void FloatAnimal(bool up = true)
	{
		if (up)
		{
			this.StartFloatingEffects();
		}
		else
		{
			this.StopFloatingEffects();
			LeanTween.delayedCall(base.gameObject, 1.25f, delegate()
			{
				ParticleManager.instance.CreateEffect(ParticleManager.instance.SafariWorldDustEffect, base.transform.position, default(Quaternion), -1f);
			});
		}
	}

	/// <summary>
	/// The cost is LevelThresholds[rank - 1], but only for rank 1 or more, rank within the array
	/// length, and rank below the animal's max. For example, rank 2 with thresholds [5,10,20] costs
	/// 10 and passes with 10 or more cards. Rank 0 or max rank leaves the cost at 0 and returns
	/// false. Requires _data.
	/// </summary>
	public bool CanRankUp()
	{
		bool result = false;
		int animalRank = PlayerState.GetAnimalRank(this._data.Name);
		int animalCardCount = PlayerState.GetAnimalCardCount(this._data.Name);
		this._rankUpCost = 0;
		if (animalRank > 0 && GameConfig.instance.AnimalLevel.LevelThresholds != null && animalRank <= GameConfig.instance.AnimalLevel.LevelThresholds.Length && animalRank < AnimalConfig.instance.GetAnimalMaxRank(this._data.Name))
		{
			this._rankUpCost = GameConfig.instance.AnimalLevel.LevelThresholds[animalRank - 1];
		}
		if (this._rankUpCost > 0)
		{
			result = (animalCardCount >= this._rankUpCost);
		}
		return result;
	}

	public void InteractMenuOpened()
	{
		// Cancelling GoIdle keeps a pending interact timer from overriding the menu pose. The
		// animal turns to rotation zero in 0.2 s and enters InteractIdle, which is not Idle, so
		// wandering stays paused.
		Util.CancelInvoke(this, new Action(this.GoIdle));
		this.Turn(0.2f);
		LeanTween.rotate(base.gameObject, Vector3.zero, 0.2f).setEase(LeanTweenType.linear).setOnComplete(delegate()
		{
			this.CurState = AnimalController.AnimalState.InteractIdle;
			this.playIdle();
		});
	}

	/// <summary>
	/// Shows the hunger bubble again. Idle is restored only when requested and no interaction is
	/// still running.
	/// </summary>
	public void InteractMenuClosed(bool playIdle = true)
	{
		if (this._animalHungryController != null)
		{
			this._animalHungryController.ShowHungry(true);
		}
		if (playIdle && this.CurState != AnimalController.AnimalState.Interact && !this._playingInteract)
		{
			this.CurState = AnimalController.AnimalState.Idle;
		}
	}

	/// <summary>
	/// Without goIdle the animal stays in Interact and only the tap sound plays. With goIdle,
	/// GoIdle runs 0.33 s before the clip ends, or after 1.67 s if the clip is missing; a 2.0 s
	/// clip gives 1.67 s. Both need data.
	/// </summary>
	public void ForceInteract(bool goIdle = false)
	{
		if (this._animator != null)
		{
			this.CurState = AnimalController.AnimalState.Interact;
			this._animator.Play(AnimalConfig.instance.InteractAnim);
			if (this._data != null)
			{
				if (!goIdle)
				{
					if (this._sfx != null)
					{
						this._sfx.Stop();
						this._sfx.PlayTap(0f);
					}
				}
				else
				{
					float num = 1.67f;
					if (this._animator[AnimalConfig.instance.InteractAnim] != null)
					{
						num = this._animator[AnimalConfig.instance.InteractAnim].length - 0.33f;
					}
					Util.Invoke(this, new Action(this.GoIdle), num);
				}
			}
		}
	}

	/// <summary>
	/// Leaves CurState and the interact flag untouched and returns to the idle clip through
	/// playIdle, not GoIdle.
	/// </summary>
	public void SelectAnimal()
	{
		if (this._animator != null)
		{
			this._animator.Play(AnimalConfig.instance.InteractAnim);
			if (this._sfx != null)
			{
				this._sfx.Stop();
				this._sfx.PlayTap(0f);
			}
			float num = 1.67f;
			if (this._animator[AnimalConfig.instance.InteractAnim] != null)
			{
				num = this._animator[AnimalConfig.instance.InteractAnim].length - 0.33f;
			}
			Util.Invoke(this, new Action(this.playIdle), num);
		}
	}

	/// <summary>
	/// Idle is queued after the interact clip, but CurState stays Interact.
	/// </summary>
	public void PlayCardCelebration()
	{
		if (this._animator != null)
		{
			this.CurState = AnimalController.AnimalState.Interact;
			this._animator.Play(AnimalConfig.instance.InteractAnim);
			this._animator.PlayQueued(AnimalConfig.instance.IdleAnim);
		}
	}

	/// <summary>
	/// Plays the first clip, removes it from the caller's list, and schedules the rest after that
	/// clip's length. A clip that is missing has length 0, so the next one follows at once. A new
	/// call cancels the pending step, so two sequences never interleave.
	/// </summary>
	public void PlayAnimations(List<string> anims)
	{
		if (this._animationId != -1)
		{
			LeanTween.cancel(base.gameObject, this._animationId);
		}
		if (anims != null && anims.Count > 0)
		{
			string text = anims[0];
			anims.RemoveAt(0);
			float num = this.PlayAnim(text);
			if (anims.Count > 0)
			{
				this._animationId = LeanTween.delayedCall(base.gameObject, num, delegate()
				{
					this.PlayAnimations(anims);
				}).id;
			}
		}
	}

	/// <summary>
	/// Falls back to the dialog idle when the animator has no gameboard idle clip.
	/// </summary>
	public void GameboardIntro()
	{
		string text = AnimalConfig.instance.GameboardIdle;
		if (this._animator[text] == null)
		{
			text = AnimalConfig.instance.DialogScreenIdle;
		}
		this.PlayAnimations(new List<string>
		{
			AnimalConfig.instance.DialogScreenIntro,
			text
		});
	}

	public void PregameIntro()
	{
		this.PlayAnimations(new List<string>
		{
			AnimalConfig.instance.DialogScreenIntro,
			AnimalConfig.instance.DialogScreenIdle
		});
	}

	public void EndOfContentAnim()
	{
		this.PlayAnimations(new List<string>
		{
			AnimalConfig.instance.EndOfContentIntro,
			AnimalConfig.instance.EndOfContentIdle
		});
	}

	public void ThanksForConnecting()
	{
		this.PlayAnimations(new List<string>
		{
			AnimalConfig.instance.DialogConnectThanks,
			AnimalConfig.instance.DialogThanksForConnectingIdle
		});
	}

	public void PlayMoreAnim()
	{
		this.PlayAnimations(new List<string>
		{
			AnimalConfig.instance.PlayMoreLevelsIntro,
			AnimalConfig.instance.PlayMoreLevelsIdle
		});
	}

	public void VisitYourParks()
	{
		this.PlayAnimations(new List<string>
		{
			AnimalConfig.instance.VisitYourParksIntro,
			AnimalConfig.instance.VisitYourParksIdle
		});
	}

	public void Celebrate()
	{
		this.PlayAnimations(new List<string>
		{
			AnimalConfig.instance.GameboardWinIntro,
			AnimalConfig.instance.GameboardWin
		});
	}

	/// <summary>
	/// Returns the clip length, or 0 when the animator or clip is missing. Play switches clips
	/// hard, with no crossfade.
	/// </summary>
	public float PlayAnim(string animName)
	{
		float result = 0f;
		if (this._animator != null && this._animator[animName] != null)
		{
			result = this._animator[animName].length;
			this._animator.Play(animName);
		}
		return result;
	}

	/// <summary>
	/// Returns an empty string when no data is loaded.
	/// </summary>
	public string GetAnimalName()
	{
		string result = string.Empty;
		if (this._data != null)
		{
			result = this._data.Name;
		}
		return result;
	}

	/// <summary>
	/// Cancels any pending GoIdle so a scheduled idle cannot cut the walk short.
	/// </summary>
	public void ForceWalk(bool playAudio = true)
	{
		if (this._animator != null)
		{
			Util.CancelInvoke(this, new Action(this.GoIdle));
			if (playAudio)
			{
				SoundManager.PlaySFX("animal_run_next_level");
			}
			this.CurState = AnimalController.AnimalState.Moving;
			this._animator.Play(AnimalConfig.instance.WalkAnim);
		}
	}

	/// <summary>
	/// Like ForceWalk, it cancels pending GoIdle and sets Moving, but plays the jump clip.
	/// </summary>
	public void JumpToView()
	{
		if (this._animator != null)
		{
			Util.CancelInvoke(this, new Action(this.GoIdle));
			this.CurState = AnimalController.AnimalState.Moving;
			this._animator.Play(AnimalConfig.instance.BreakerJump);
		}
	}

	public void JumpLanding()
	{
		if (this._animator != null)
		{
			this._animator.Play(AnimalConfig.instance.BreakerJumpFollowThrough);
		}
	}

	private void StartFloatingEffects()
	{
		// The levitate effect stays where it spawned, while the energize effect is parented to the
		// body so it follows it.
		this._rankUpLevitateEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.RankUpLevitateEffect, base.transform.position, default(Quaternion), -1f);
		this._rankUpEnergizeEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.RankUpEnergizeEffect, base.transform.position, default(Quaternion), -1f);
		if (this._rankUpEnergizeEffect != null)
		{
			this._rankUpEnergizeEffect.transform.SetParent(this._body.transform);
		}
	}

	private void StopFloatingEffects()
	{
		// Both effects must exist. They are stopped at once and destroyed 0.5 s later.
		if (this._rankUpEnergizeEffect != null && this._rankUpLevitateEffect != null)
		{
			this._rankUpEnergizeEffect.StopEffect();
			this._rankUpLevitateEffect.StopEffect();
			LeanTween.delayedCall(base.gameObject, 0.5f, delegate()
			{
				if (this._rankUpEnergizeEffect != null && this._rankUpLevitateEffect != null)
				{
					UnityEngine.Object.Destroy(this._rankUpEnergizeEffect.gameObject);
					this._rankUpEnergizeEffect = null;
					UnityEngine.Object.Destroy(this._rankUpLevitateEffect.gameObject);
					this._rankUpLevitateEffect = null;
				}
			});
		}
	}

	private void SpeechShow(object param)
	{
		// Shown only outside the board and social panel and while a speech-bubble tutorial plays;
		// otherwise the bubble is hidden. An existing bubble menu is reused and reparented under
		// the animal. It sits at the origin when the camera is parked and at (-2, 0.2, 0)
		// otherwise.
		if (GameManager.State != GameState.BOARD && GameManager.State != GameState.SOCIALPANEL && TutorialManager.IsPlayingSpeechBubbleTutorial())
		{
			GameObject gameObject = MenuManager.GetMenu("TutorialSpeechBubble");
			if (gameObject == null)
			{
				gameObject = MenuManager.PushMenu("TutorialSpeechBubble", true);
			}
			if (gameObject != null)
			{
				gameObject.transform.parent = base.transform;
				if (CameraManager.IsParked)
				{
					gameObject.transform.localPosition = Vector3.zero;
				}
				else
				{
					gameObject.transform.localPosition = new Vector3(-2f, 0.2f, 0f);
				}
			}
		}
		else
		{
			this.SpeechHide(null);
		}
	}

	/// <summary>
	/// The bubble grows in 0.3 s, holds 2.5 s, shrinks in 0.3 s and is destroyed, 3.1 s in all.
	/// </summary>
	public void SpeechBubbleWithText(string text)
	{
		GameObject SpeechBubbleObj = Util.SpawnFromPrefab("Prefabs/SpeechBubble", default(Vector3), default(Quaternion));
		if (SpeechBubbleObj != null)
		{
			SpeechBubbleObj.transform.SetParent(base.transform);
			SpeechBubbleObj.transform.localPosition = Vector3.zero;
			Text componentInChildren = SpeechBubbleObj.GetComponentInChildren<Text>();
			if (componentInChildren != null)
			{
				componentInChildren.text = text;
			}
			SpeechBubbleObj.transform.localScale = Vector3.zero;
			LeanTween.scale(SpeechBubbleObj, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack).setOnComplete(delegate()
			{
				LeanTween.scale(SpeechBubbleObj, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack).setDelay(2.5f).setOnComplete(delegate()
				{
					UnityEngine.Object.Destroy(SpeechBubbleObj);
				});
			});
		}
	}

	private void SpeechHide(object param)
	{
		MenuManager.PopMenu("TutorialSpeechBubble", 0.25f, false);
	}

	/// <summary>
	/// Callers add spawned tokens here; FeedAnimal resets the count to 0.
	/// </summary>
	public void IncrementCurrentTokens(int byAmount)
	{
		this._currentTokensSpawned += byAmount;
	}

	public int GetCurrentTokensAlive()
	{
		return this._currentTokensSpawned;
	}

	/// <summary>
	/// Unregisters every handler, including ones never registered in non-safari or non-lion cases.
	/// It removes the hunger bubble, destroys the effects and cancels this object's tweens.
	/// </summary>
	private void OnDestroy()
	{
		base.CancelInvoke();
		if (this._data != null && this._data.Name.Equals(PlayerState.GetFavoriteCreature()) && this._sceneryRef != null)
		{
			MenuManager.PopMenu("SafariFavorite", 0.25f, false);
		}
		if (this._animalHungryController != null)
		{
			this._animalHungryController.Remove();
			this._animalHungryController = null;
		}
		if (this._wander != null)
		{
			this._wander.WanderEvent.UnRegister(new Action(this.onWander));
			this._wander.IdleEvent.UnRegister(new Action(this.onIdle));
		}
		if (this._rankUpEnergizeEffect != null)
		{
			UnityEngine.Object.Destroy(this._rankUpEnergizeEffect.gameObject);
			this._rankUpEnergizeEffect = null;
		}
		if (this._rankUpLevitateEffect != null)
		{
			UnityEngine.Object.Destroy(this._rankUpLevitateEffect.gameObject);
			this._rankUpLevitateEffect = null;
		}
		if (this._currentlySelectedEffect != null)
		{
			UnityEngine.Object.Destroy(this._currentlySelectedEffect.gameObject);
			this._currentlySelectedEffect = null;
		}
		WorldEventManager.UnRegisterForEvent(WorldEventType.ANIMAL_SELECTED, new Action<object>(this.AnimalSelected));
		WorldEventManager.UnRegisterForEvent(WorldEventType.ANIMAL_FAVORITED, new Action<object>(this.AnimalFavorited));
		WorldEventManager.UnRegisterForEvent(WorldEventType.TUTORIAL_COMPLETED, new Action<object>(this.SpeechHide));
		WorldEventManager.UnRegisterForEvent(WorldEventType.TUTORIAL_PLAYED, new Action<object>(this.SpeechShow));
		WorldEventManager.UnRegisterForEvent(WorldEventType.FOCUS_ANIMAL, new Action<object>(this.OnAnimalFocus));
		WorldEventManager.UnRegisterForEvent(WorldEventType.SAFARI_REWARDS_DISMISSED, new Action<object>(this.OnRewardDismissed));
		LeanTween.cancel(base.gameObject);
	}

	/// <summary>
	/// Legacy Animation from this object or a child; null disables most animation calls.
	/// </summary>
	private Animation _animator;

	/// <summary>
	/// Starts true, but Init overwrites it whenever a non-empty ID is given.
	/// </summary>
	private bool _isSafari = true;

	private AnimalData _data;

	/// <summary>
	/// LeanTween id of the pending PlayAnimations step; -1 means none was scheduled.
	/// </summary>
	private int _animationId = -1;

	private bool _isAnimalInView = true;

	private bool _isPlayerMapAnimal;

	/// <summary>
	/// One-shot guard for UnlockAnimal.
	/// </summary>
	private bool _collected;

	/// <summary>
	/// Set by SceneryInteract and cleared only by GoIdle.
	/// </summary>
	private bool _playingInteract;

	/// <summary>
	/// True from UnlockAnimal until PostAnimalUnlock; blocks taps meanwhile.
	/// </summary>
	private bool _isUnlockSequence;

	private GameObject _currentHat;

	private SafariSceneryController _sceneryRef;

	private Wandering _wander;

	private AnimalEffects _animalEffects;

	/// <summary>
	/// World position captured in safari Init and used as the entrance and intro tween target.
	/// </summary>
	private Vector3 _origPos;

	private AnimalHunger _animalHunger;

	private AnimalHungerController _animalHungryController;

	/// <summary>
	/// Card cost computed by CanRankUp and consumed by RankUp.
	/// </summary>
	private int _rankUpCost;

	private bool _isIdleRandomized;

	private GameObject _body;

	private int _currentTokensSpawned;

	private EffectController _rankUpEnergizeEffect;

	private EffectController _rankUpLevitateEffect;

	private bool _orthographicMaterialsAssigned;

	private EffectController _currentlySelectedEffect;

	private SkinnedMeshRenderer[] _meshRenderers;

	/// <summary>
	/// Seconds before a clip ends at which idle is scheduled, so the idle crossfade overlaps the
	/// clip's tail.
	/// </summary>
	private const float IDLE_CROSSFADE_SECONDS = 0.33f;

	private AnimalSFX _sfx;

	private const float SCENERY_INTERACT_START_TURN_DUR = 0.2f;

	private const float SCENERY_INTERACT_MOVE_DUR = 0.5f;

	private const float SCENERY_INTERACT_END_TURN_DUR = 0.1f;

	private const string BALL = "Ball";

	private const string HAMMER_GEO = "hammer_geo";

	private const string HARDHAT_GEO = "hardhat_geo";

	/// <summary>
	/// Backing field for CurState; starts at None.
	/// </summary>
	private AnimalController.AnimalState _state;

	public enum AnimalState
	{
		None,
		Idle,
		Interact,
		InteractIdle,
		Moving,
		Turning,
		Frozen,
		RankUp,
		Unlocking
	}
}
