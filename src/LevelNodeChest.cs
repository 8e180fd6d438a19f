/*
 * Places a chest model on a level node of the map and reveals it. Init picks the chest tier from
 * the level number, despawns any previous chest and spawns the new one asynchronously under
 * ChestLocator. The spawn callback either schedules the intro after a one-second delay, or hides
 * the chest and waits for world events until the player meets the level requirement.
 * PlayChestIntro can fly the camera to the chest and back, then scales the chest in and plays its
 * animator state. OnTouchDown opens an info menu, Open plays a squash-and-fly-away tween that can
 * open the card chest menu, and OnDestroy cancels pending tweens, the scheduled invoke and event
 * registrations.
 */
using Match3;
using UnityEngine;

public class LevelNodeChest : MonoBehaviour
{
	[HideInInspector]
	public int LevelNumber;
	public EffectController IntroEffect;
	public GameObject ChestLocator; 

	private GameObject _currentChest;
	/// <summary>
	/// Uniform scale of this node's transform while shown; ShowChest(false) sets the scale to zero
	/// instead.
	/// </summary>
	private const float _chestSize = 0.65f;
	private Animator _animator;
	private const float _animDelay = 1.0f;
	private const float _tutorialDelay = 2.5f;
	private const string INTRO_ANIM_NAME = "LevelNodeChestIntro";
	/// <summary>
	/// Recomputed from PlayerState.MaxLevelCompleted against the node chest LevelRequirement in the
	/// spawn callback and in both event handlers.
	/// </summary>
	private bool _isUnlocked = true;
	/// <summary>
	/// True only on the deferred path in loadChest, where it makes PlayChestIntro move the camera
	/// to the chest.
	/// </summary>
	private bool _zoomOnChest = false;
	/// <summary>
	/// Cleared when the intro is deferred and set as soon as PlayChestIntro starts; read through
	/// GetIntroPlayed.
	/// </summary>
	private bool _introPlayed = false;
	/// <summary>
	/// Captured in Awake because Init zeroes the locator scale, and the spawn callback restores
	/// this value.
	/// </summary>
	private Vector3 _locatorScale = Vector3.one;



	public void Awake ()
	{
		_animator = GetComponent<Animator>();
		if(ChestLocator != null)
		{
			_locatorScale = ChestLocator.transform.localScale;
		}
	}

	public void ShowChest(bool show)
	{
		if(show)
		{
			transform.localScale = Vector3.one * _chestSize;
		}
		else
		{
			transform.localScale = Vector3.zero;
		}
	}

	public void Init (int levelNumber, bool animDelayed = false)
	{
		LevelNumber = levelNumber;
		// For example, with an offset of 5 and a spacing of 10, levels 5, 15 and 25 get the medium
		// chest, while level 12 gives 7 % 10 = 7 and gets the low chest. The spacing must be
		// nonzero, because integer modulo by zero throws.
		bool isMid = ((LevelNumber - GameConfig.instance.Gacha.NodeChest.MidTierChestLevelOffset) % GameConfig.instance.Gacha.NodeChest.LevelsBetweenMedTierChest) == 0;
		// Stops delayed calls and tweens still running on this object from an earlier Init, such
		// as the intro reveal.
		LeanTween.cancel(gameObject);
		// Hides the locator until the new chest is spawned; the spawn callback sets it back to
		// _locatorScale.
		ChestLocator.transform.localScale = Vector3.zero;

		if(_currentChest != null)
		{
			AssetLoader.Despawn(this.gameObject, _currentChest);
			_currentChest = null;
		}

		// _currentChest is always null at this point, so every Init spawns a fresh chest.
		if(_currentChest == null)
		{
			loadChest(isMid, animDelayed);
		}
	}

	public void OnTouchDown()
	{
		// Acts only while the info menu is not already open. The chest dips to 90% of its size,
		// then springs back with an elastic ease over one second.
		if(MenuManager.GetMenu("LevelNodeChestInfo") == null)
		{
			LeanTween.scale(gameObject, Vector3.one * _chestSize * 0.9f, 0.1f).setOnComplete(()=>{LeanTween.scale(gameObject, Vector3.one * _chestSize, 1.0f).setEase(LeanTweenType.easeOutElastic);});
			SoundManager.PlaySFX("upgrade_available");

			GameObject info = MenuManager.PushMenu("LevelNodeChestInfo", true);
			if(info != null)
			{
				info.transform.SetPositionAndRotation(transform.position, Quaternion.identity);
				info.transform.localScale = Vector3.one;

				LevelNodeChestInfoController c = info.GetComponent<LevelNodeChestInfoController>();
				if(c != null)
				{
					c.Init(LevelNumber);
				}
			}
		}
	}

	/// <summary>
	/// Defaults to the low-tier prefab and idle effect and switches both to the medium tier when
	/// isMid is set.
	/// </summary>
	private void loadChest (bool isMid, bool animDelayed)
	{
		string prefab = "PfChestLow.prefab";
		EffectData idleEffectData = ParticleManager.instance.MapChestIdleLowEffect;
		if (isMid)
		{
			prefab = "PfChestMedium.prefab";
			idleEffectData = ParticleManager.instance.MapChestIdleMediumEffect;
		}

		// The spawn finishes later, so the callback can run after this component is destroyed.
		// Unity's overloaded == makes this == null true in that case, and the callback returns
		// early.
		AssetLoader.Spawn<AssetLoader>(gameObject, prefab, (chestObj) =>
		{
			if(this == null)
			{
				return;
			}
			if(chestObj != null)
			{
				_currentChest = chestObj;
				Util.SetLayerAll(chestObj,LayerMask.NameToLayer("World"));
				chestObj.transform.SetParent(ChestLocator.transform);
				chestObj.transform.localPosition = Vector3.zero;
				chestObj.transform.rotation = Quaternion.identity;
				// The chest and its idle effect are both set to twice their scale under the
				// locator.
				chestObj.transform.localScale = Vector3.one * 2.0f;
				ChestLocator.transform.localScale = _locatorScale;

				// The effect is created at the locator's world position, then reparented and reset
				// to the local origin so it follows the chest.
				EffectController idleEffectController = ParticleManager.instance.CreateEffect(idleEffectData, ChestLocator.transform.position, new Quaternion());
				if (idleEffectController != null)
				{
					Util.SetLayerAll(idleEffectController.gameObject,LayerMask.NameToLayer("World"));
					idleEffectController.transform.SetParent(ChestLocator.transform);
					idleEffectController.transform.localPosition = Vector3.zero;
					idleEffectController.transform.localRotation = Quaternion.identity;
					idleEffectController.transform.localScale = Vector3.one * 2.0f;
				}
			}

			// Runs whether or not the spawn returned an object.
			_isUnlocked = PlayerState.MaxLevelCompleted >= GameConfig.instance.Gacha.NodeChest.LevelRequirement;
			// Immediate path: no camera zoom and the intro plays after _animDelay (1 s). Otherwise
			// the chest stays hidden until a SHOW_NEXT_LEVEL_CHEST or LOCAL_PLAYER_UPDATED event
			// finds the requirement met.
			if(!animDelayed && _isUnlocked)
			{
				_zoomOnChest = false;
				Util.Invoke(this, PlayChestIntro, _animDelay);
			}
			else
			{
				_introPlayed = false;
				ShowChest(false);
				_zoomOnChest = true;
				WorldEventManager.RegisterForEvent(WorldEventType.SHOW_NEXT_LEVEL_CHEST, OnChestMenuClosed);
				WorldEventManager.RegisterForEvent(WorldEventType.LOCAL_PLAYER_UPDATED, LockedCheck);
			}
		});
	}

	public void Open ()
	{
		// Squash and stretch: over the first 0.15 s, X and Z go to 1.3x and Y to 0.7x; over the
		// next 0.15 s they reverse. A scale of 2 goes to 2.6/1.4, then 1.4/2.6.
		if (_currentChest != null)
		{
			Vector3 scale = _currentChest.transform.localScale;
			LeanTween.scaleX(_currentChest, scale.x * 1.3f, 0.15f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.scaleZ(_currentChest, scale.z * 1.3f, 0.15f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.scaleY(_currentChest, scale.y * 0.7f, 0.15f).setEase(LeanTweenType.easeOutQuad);
			LeanTween.scaleX(_currentChest, scale.x * 0.7f, 0.15f).setDelay(0.15f).setEase(LeanTweenType.easeInQuad);
			LeanTween.scaleZ(_currentChest, scale.z * 0.7f, 0.15f).setDelay(0.15f).setEase(LeanTweenType.easeInQuad);
			LeanTween.scaleY(_currentChest, scale.y * 1.3f, 0.15f).setDelay(0.15f).setEase(LeanTweenType.easeInQuad);

			SoundManager.PlaySFX("chest_fly_away", 0.3f); 
			// After the 0.3 s squash, the chest rises to 20 units above this node's Y over 0.3 s.
			// The card menu opens and the event fires only when cards are enabled.
			LeanTween.moveY(_currentChest, transform.position.y + 20.0f, 0.3f).setOnComplete(()=>
			{
				if (GameConfig.instance.Mode.CardsEnabled)
				{
					MenuManager.PushMenu("CardChestOpenMenu", true);
					WorldEventManager.TriggerEvent(WorldEventType.NODE_CHEST_OPENED);
				}
			}).setDelay(0.3f);

		}

	}


	/// <summary>
	/// Does something only while the chest is locked. The first player update that meets the
	/// requirement hands off to OnChestMenuClosed, which plays the intro and unregisters both
	/// handlers.
	/// </summary>
	private void LockedCheck(object param = null)
	{
		if(!_isUnlocked)
		{
			_isUnlocked = PlayerState.MaxLevelCompleted >= GameConfig.instance.Gacha.NodeChest.LevelRequirement;
			if(_isUnlocked)
			{
				OnChestMenuClosed();
			}
		}
	}

	/// <summary>
	/// If the requirement is still unmet, both handlers stay registered, so later events try again.
	/// </summary>
	private void OnChestMenuClosed(object param = null)
	{
		_isUnlocked = PlayerState.MaxLevelCompleted >= GameConfig.instance.Gacha.NodeChest.LevelRequirement;
		if(_isUnlocked)
		{
			PlayChestIntro();
			WorldEventManager.UnRegisterForEvent(WorldEventType.SHOW_NEXT_LEVEL_CHEST, OnChestMenuClosed);
			WorldEventManager.UnRegisterForEvent(WorldEventType.LOCAL_PLAYER_UPDATED, LockedCheck);
		}
	}

	/// <summary>
	/// Zoom timeline: the camera moves for 1.5 s, holds until 3.5 s, returns for 1.5 s, and at 5 s
	/// unlocks, fires SHOW_NEXT_LEVEL_CHEST_DONE and sets the state back to WORLD.
	/// </summary>
	private void PlayChestIntro()
	{
		_introPlayed = true;
		if(_zoomOnChest)
		{
			GameManager.State = GameState.SHOWING_NODE_CHEST;
			CameraManager.Lock(true);
			Transform cam = CameraManager.GetCamera().transform;
			// The starting pose is captured so the camera can return to it after the close-up.
			Vector3 originalPos = cam.position;
			Quaternion originalRot = cam.rotation;
			// The camera target is 18 units back along the camera's forward axis and 3 units up,
			// looking at a point 1 unit above the chest.
			Vector3 toPos = gameObject.transform.position + cam.forward * -18.0f + cam.up *  3.0f;
			Quaternion endRot = Quaternion.LookRotation((transform.position + new Vector3(0.0f, 1.0f, 0.0f)) - toPos);
			CameraManager.MoveTo(toPos, endRot, 1.5f);

			LeanTween.delayedCall(gameObject, 3.5f, ()=>
				{
					CameraManager.MoveTo(originalPos, originalRot, 1.5f);
					LeanTween.delayedCall(gameObject, 1.5f, ()=>
					{
						CameraManager.Lock(false);
						WorldEventManager.TriggerEvent(WorldEventType.SHOW_NEXT_LEVEL_CHEST_DONE, null);
						GameManager.State = GameState.WORLD;

						// The card tutorial advances only if the timed chest level is reached and
						// the tutorial is at FOLLOW_FOOTPRINTS; the chest button appears 3 s later
						// if a status menu exists.
						if(PlayerState.MaxLevelCompleted >= GameConfig.instance.Gacha.TimedChest.LevelReq
							&& PlayerState.GetCardTutorialStep() == PlayerState.Tutorial.FOLLOW_FOOTPRINTS)
						{
							PlayerState.ProgressCardTutorial(PlayerState.Tutorial.UNLOCKED_CARD_CHESTS);
							LeanTween.delayedCall(gameObject, 3.0f, ()=>
								{
									if(StatusMenu.instance != null)
									{
										StatusMenu.instance.ShowChestButton(true, true);
									}
								});
						}
					});
				});
		}
		SoundManager.PlaySFX("chest_appear", 1.5f);
		// The reveal runs at 1.75 s whether or not the camera zooms: it plays the effect, scales
		// the chest from zero, then plays the intro state if layer 0 has it.
		LeanTween.delayedCall(gameObject, 1.75f, ()=>
		{
			if(IntroEffect != null)
			{
				IntroEffect.PlayEffect();
			}
			ShowChest(true);
			if (_animator != null)
			{
				if(_animator.HasState(0, Animator.StringToHash(INTRO_ANIM_NAME)))
				{ 
					_animator.Play(INTRO_ANIM_NAME);
				}
				else
				{
					Log.Warning(this, "Could not find animation state LevelNodeChestIntro");
				}
			}
		});
	}

	public bool GetIntroPlayed()
	{
		return _introPlayed;
	}

	private void OnDestroy()
	{
		// Cancels the invoke that the immediate path scheduled, tweens on both objects, and both
		// event subscriptions.
		Util.CancelInvoke(this, PlayChestIntro);
		LeanTween.cancel(gameObject);
		if(_currentChest != null)
		{
			LeanTween.cancel(_currentChest);
		}

		WorldEventManager.UnRegisterForEvent(WorldEventType.SHOW_NEXT_LEVEL_CHEST, OnChestMenuClosed);
		WorldEventManager.UnRegisterForEvent(WorldEventType.LOCAL_PLAYER_UPDATED, LockedCheck);
	}
}
