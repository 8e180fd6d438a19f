/*
 * Runs the chest-opening menu: it takes the next chest result from the gacha service, spawns that
 * chest's prefab and then reveals the chest's cards one tap at a time. Every tap goes through
 * ScreenTapped. The first tap opens the chest. Later taps alternate between a buildup timed by
 * rarity and a reveal that shows an animal token card, a hat, a new animal or another item, with
 * 3D models loaded asynchronously. The shared flags _keyIndex, _playingBuildup, _showingDuplicate,
 * _loadingObject and _canClickToProceed decide which tap action is allowed, and LeanTween delayed
 * calls on this gameObject reopen them. After the last card, a chest with more than one card shows
 * an overview grid; then the next chest is loaded in place or the menu is dismissed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class CardChestOpenController : MonoBehaviour {

	/// <summary>
	/// Menu-level Animator, played by state name with the _openAnim, _openDupeHatAnim, _nextAnim
	/// and _overviewAnim constants below.
	/// </summary>
	public Animator AnimController;

	public Canvas MainCanvas;

	public Transform CardOverviewPanel;
	/// <summary>
	/// Overview rows: cards at indices 0 to 2 go into CardRow1 and every later index into CardRow2;
	/// DismissOverview destroys their children.
	/// </summary>
	public Transform CardRow1;
	public Transform CardRow2;
	public GameObject CardOverviewPrefab;
	public GameObject CardOverviewTitle;

	/// <summary>
	/// CardObject is the single card that flies out of the chest; Start records its local position
	/// as the landing spot for every reveal tween.
	/// </summary>
	[Header("Card")]
	public GameObject CardObject;
	/// <summary>
	/// CardIcon holds animal token sprites tinted bronze, while CardIconNonOverlay holds other
	/// items' reward sprites untinted; each reveal activates at most one of the two.
	/// </summary>
	public Image CardIcon;
	public Image CardIconNonOverlay;
	public Text CardCount;
	public Text CardRarity;
	public Text CardTitle;
	public Image CardBackground;
	public Text HatInfoLabel;

	[Header("Chest")]
	public Transform ChestParent;
	/// <summary>
	/// Animator found in the spawned chest's children; it stays null until the asynchronous chest
	/// spawn finishes, and PlayChestAnimation does nothing while it is null.
	/// </summary>
	Animator _chestAnim;
	/// <summary>
	/// Child named by CARD_LOCATOR_NAME inside the chest prefab, the world-space start point for
	/// the flying card and for spawned hats and new animals; when it is missing those placements
	/// are skipped.
	/// </summary>
	GameObject _chestCardLocator;

	public GameObject TapLabel;
	public GameObject CardRemainingObject;
	public Text CardRemainingLabel;
	public Text ChestRemainingLabel;
	public Transform DropEffectLocator;

	[Header("3D Object")]
	public Transform ObjectParent;
	public Transform HatParent;
	public Transform NewAnimalParent;
	/// <summary>
	/// Level-up effect that is reparented under the spawned animal in AnimalSpawned and handed back
	/// to ObjectParent in DespawnObject, so it is not despawned along with the animal.
	/// </summary>
	public GameObject CanLevelUpFX;
	public GameObject ProgressObject;
	public Image AnimalProgressBar;
	public Text AnimalRankLabel;
	public Text AnimalProgressLabel;
	public GameObject UpgradeAvailable;
	public GameObject DuplicateTitle;
	public GameObject HatBasicInfo;

	/// <summary>
	/// Filled by SpawnHat before the load starts so that HatItemSpawned can choose the glow effect
	/// from the hat's rarity.
	/// </summary>
	HatData _currentHatData = new HatData();

	/// <summary>
	/// False until the first tap on the current chest; InitChest clears it for every new chest.
	/// </summary>
	bool _chestOpened;
	/// <summary>
	/// Index of the next card in _cards to reveal. ShowNextCardGroup advances it except on the
	/// first pass of a duplicate, so that card is visited a second time to show what it converted
	/// into.
	/// </summary>
	int _keyIndex;
	int _cardsRemaining;
	/// <summary>
	/// Cards needed for the animal's next rank, computed in ShowAnimalProgress and read by
	/// ProgressLabelCallback; 0 selects the max-rank display.
	/// </summary>
	int _nextCardCost;
	bool _playingBuildup;
	bool _showingDuplicate;
	bool _showingOverview;
	bool _showRemainingNumber;
	/// <summary>
	/// True while a 3D model prefab is loading; ScreenTapped ignores taps until a spawn callback or
	/// LoadingFallback clears it.
	/// </summary>
	bool _loadingObject;
	/// <summary>
	/// Main tap gate. Reveal methods set it false and reopen it through a delayed call, usually 0.5
	/// s after a card appears.
	/// </summary>
	bool _canClickToProceed = true;
	GameObject _currentObject;
	GameObject _animalHat;
	GameObject _currentChest;
	/// <summary>
	/// Local position of CardObject as laid out in the scene, used as the target of every card move
	/// tween.
	/// </summary>
	Vector3 _cardLandingPosition;
	string _currentAnimalName;
	/// <summary>
	/// Set by SpawnAnimal when the next token card is for the animal already on screen, so
	/// ShowAnimalProgress pulses the existing bar instead of popping it in again.
	/// </summary>
	bool _sameAnimal;
	/// <summary>
	/// Captured by SkipCardAnimations just before it hides UpgradeAvailable, so a same-animal
	/// reveal can show the badge again without re-animating it.
	/// </summary>
	bool _wasUpgradeVisible;
	/// <summary>
	/// Set when a non-duplicate hat is revealed; it picks the overview's footer text.
	/// </summary>
	bool _gotHatThisChest;

	/// <summary>
	/// Seconds PlayNextChestAnimation waits before swapping in the next chest, and seconds before
	/// LoadingFallback unblocks taps after a model load starts.
	/// </summary>
	const float _nextChestAnimLength = 0.5f;
	const float _nextCardDelay = 0.5f;
	const float _loadingFallbackDelay = 3f;
	const string _openAnim = "CardChestOpenAnim";
	const string _openDupeHatAnim = "CardChestDuplicateHatAnim";
	const string _nextAnim = "CardChestNextOneAnim";
	const string _overviewAnim = "CardChestOverviewAnim";
	const string _hatIcon = "hatIcon";

	/// <summary>
	/// Seconds between the Chest_Open animation and the first buildup, per chest tier, read through
	/// GetCardSpawnDelay.
	/// </summary>
	const float CARD_SPAWN_DELAY_LOW = 2.1f;
	const float CARD_SPAWN_DELAY_MEDIUM = 2.6f;
	const float CARD_SPAWN_DELAY_HIGH = 2.2f;

	/// <summary>
	/// Seconds between a tap and the reveal for each original rarity. The common value is also
	/// reused throughout as the generic short tween length.
	/// </summary>
	const float BUILDUP_DURATION_COMMON = 0.2f;
	const float BUILDUP_DURATION_UNCOMMON = 0.5f;
	const float BUILDUP_DURATION_RARE = 0.75f;
	const float BUILDUP_DURATION_EPIC = 1.5f;
	const float BUILDUP_DURATION_LEGENDARY = 2.25f;

	const float DUPEHAT_CARD_APPEARANCE_DELAY = 1.7f;
	const float DUPEHAT_CARD_REVEAL_DELAY = 0.5f;

	const string CARD_LOCATOR_NAME = "CardLocator";

	/// <summary>
	/// Taken from the gacha result; it selects the chest prefab, the open sound, the first-card
	/// delay and the scale of the chest effects.
	/// </summary>
	ChestType _chestType; 

	/// <summary>
	/// Handles to live effect instances, kept so each can be destroyed before it is replaced and
	/// again in OnDestroy.
	/// </summary>
	EffectController _currentChestBuildupEffect;
	EffectController _currentChestRevealEffect;
	EffectController _currentObjectIdleEffect;
	EffectController _currentObjectRevealEffect;
	EffectController _duplicateHatBuildupEffect;

	/// <summary>
	/// Cards of the current chest in reveal order; _keyIndex walks through it.
	/// </summary>
	List<Card> _cards = new List<Card>();

	/// <summary>
	/// Locks the camera, points the canvas at the UI camera and announces the menu before the first
	/// chest is set up.
	/// </summary>
	void Start() {

		CameraManager.Lock(true);

		if (MainCanvas != null) {
			MainCanvas.worldCamera = CameraManager.GetUICamera();
		}

		SoundManager.PlaySFX("open_chest_menu");
		WorldEventManager.TriggerEvent(WorldEventType.CHEST_MENU_OPENED, null);

		if (CardObject != null) {
			// Read before any tween moves the card, so the recorded landing position is the scene
			// layout.
			_cardLandingPosition = CardObject.transform.localPosition;
		}

		InitChest();
	}

	/// <summary>
	/// Keeps the level-up effect unrotated while it is parented to a model, and moves it over the
	/// animal's body on x and z while keeping its own height.
	/// </summary>
	public void Update() {

		if (CanLevelUpFX != null) {
			CanLevelUpFX.transform.rotation = Quaternion.identity;

			if (_currentObject != null) {
				AnimalController animCont = _currentObject.GetComponent<AnimalController>();
				if (animCont != null) {

					Transform t = animCont.GetBodyTransform();
					if (t != null) {
						CanLevelUpFX.transform.position = new Vector3(t.position.x, CanLevelUpFX.transform.position.y, t.position.z);
					}
				}
			}
		}
	}

	/// <summary>
	/// Resets per-chest state; it runs once from Start and again from InitNextChest for each
	/// following chest. The closed gate does not block the first tap, because ScreenTapped checks
	/// _chestOpened before it checks the gate.
	/// </summary>
	void InitChest() {

		_chestOpened = false;
		_gotHatThisChest = false;
		_canClickToProceed = false;
		_keyIndex = 0;

		// Rewards come first because loadChest reads _chestType to pick the prefab. If the result
		// is null, _chestType and _cards keep their previous values.
		GenerateRewards();
		loadChest();

		// A tutorial step of 0 or less is moved to 1, which DismissPanel and ShowOverview later
		// test for.
		if (PlayerState.GetCardTutorialStep() <= 0) {
			PlayerState.ProgressCardTutorial(1);
		}

		if (CardTitle != null) {
			CardTitle.text = string.Empty;
		}

		if (TapLabel != null) {
			TapLabel.SetActive(true);
		}

		if (ChestRemainingLabel != null) {
			ChestRemainingLabel.gameObject.SetActive(false);
		}

		if (CardRemainingObject != null) {
			CardRemainingObject.SetActive(false);
		}

		if (CardObject != null) {
			CardObject.SetActive(false);
		}

		if (ProgressObject != null) {
			ProgressObject.SetActive(false);
		}
	}

	/// <summary>
	/// Tap dispatcher. The first tap opens the chest. After that, taps are ignored while a model
	/// loads or the gate is closed. While cards remain, a tap during a buildup skips straight to
	/// the reveal and any other tap starts the next buildup. After the last card, a chest with two
	/// or more cards shows the overview first, and the following tap loads the next chest or closes
	/// the menu. A one-card chest goes straight from its card to the next chest or dismissal.
	/// </summary>
	public void ScreenTapped() {
		if (_chestOpened == false) {
			_chestOpened = true;
			OpenChest();
		} else {
			if (_loadingObject == false && _canClickToProceed == true) {
				if (_keyIndex < _cards.Count) {
					if (_playingBuildup == true) {
						CancelBuildupAndReveal();
					} else {
						PlayBuildupAndReveal();
					}
				} else {
					// _showingOverview makes sure the overview is shown only once per chest; a tap
					// on it then falls through to the next-chest or dismiss branch.
					if (_showingOverview == false && _cards != null && _cards.Count > 1) {
						_showingOverview = true;
						_canClickToProceed = false;
						SkipCardAnimations();
						ShowOverview();
					} else {
						// Overview and card state are cleared before the next-chest animation, and
						// the gate stays closed until that chest is opened.
						if (ServiceManager.GachaService.HasChest == true) {
							_canClickToProceed = false;
							DismissOverview();
							PlayNextChestAnimation();
						} else {
							DismissPanel();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets _playingBuildup and opens the gate, so a tap during the wait goes to
	/// CancelBuildupAndReveal. The wait comes from the card's original rarity; for example, a Rare
	/// card shakes the chest for 0.75 s before it is revealed. When the first pass of a duplicate
	/// is on screen, the hat pulses instead and the wait is 1 s.
	/// </summary>
	void PlayBuildupAndReveal(bool firstTime = false) {

		_playingBuildup = true;
		_canClickToProceed = true;

		// Play build up effect and animation based on the rarity of the item
		float delay = 0;
		// If the list is empty or the index is past its end, delay stays 0 and the delayed call
		// below fires on the next update.
		if (_cards != null && _keyIndex < _cards.Count) {
			Card card = _cards[_keyIndex];

			if (card != null) {
				if (_showingDuplicate == false) {

					// we actually need to check the original rarity of the item in the event of a duplicate conversion, as .Rarity will be the rarity the duplicate converted to (always Common right now)
					RarityType rarity = GetCardOriginalRarity(card);

					if (rarity != RarityType.Common) {
						CreateChestBuildupEffect(rarity);
					}

					delay = GetBuildupDuration(rarity);
					// Zero only comes from the default branch of GetBuildupDuration, for a rarity
					// it does not handle.
					if (delay == 0) {
						Log.Warning(this, "Build up druation cannot be 0");
					}
					PlayChestAnimation("Chest_Shake");
				} else {
					CreateDuplicateHatBuildupEffect();
					PulseHatAnimation();
					delay = 1f;
				}
			}
		}

		// The callback checks _playingBuildup, so a cancel during the wait, which clears it and
		// reveals at once, does not lead to a second reveal here.
		LeanTween.delayedCall(gameObject, delay, () => {

			if (_playingBuildup == true) {
				_playingBuildup = false;

				// The very first reveal ignores the gate because InitChest closed it; later
				// reveals go ahead only if the gate is still open and no model is loading, and
				// they close it.
				if (firstTime == true) {
					ShowNextCardGroup();
				} else {
					if (_canClickToProceed == true && _loadingObject == false) {
						_canClickToProceed = false;
						ShowNextCardGroup();
					}
				}
			}
		});
	}

	/// <summary>
	/// Skips the rest of the buildup: it removes the buildup effect, snaps the chest to its open
	/// idle pose and reveals with showInstant, which shortens the reveal tweens to 0.2 s.
	/// </summary>
	void CancelBuildupAndReveal() {

		if (_currentChestBuildupEffect != null) {
			Destroy(_currentChestBuildupEffect.gameObject);
		}

		_playingBuildup = false;
		PlayChestAnimation("Chest_Idle_Open");

		if (_canClickToProceed == true && _loadingObject == false) {
			_canClickToProceed = false;
			ShowNextCardGroup(true);
		}
	}

	void GenerateRewards() {

		// Consumes the next queued chest from the gacha service, and its Cards are copied into a
		// new list.
		ChestOpenResult result = ServiceManager.GachaService.OpenNextChest();
		if (result != null) {
			_chestType = result.ChestType;
			_cards = result.Cards.ToList();
		} else {
			Log.Warning(this, "OpenNextChest result is null");
		}
	}
		
	/// <summary>
	/// Spawns the chest prefab only when none is shown. The spawn is asynchronous, so the callback
	/// checks this != null in case the menu was destroyed during the load.
	/// </summary>
	void loadChest() {

		if (_currentChest == null) {

			string prefabName = ChestConfig.GetPrefabForType(_chestType);

			AssetLoader.Spawn<AssetLoader>(gameObject, prefabName, (GameObject chestObj) => {
				if (chestObj != null && this != null) {
			
					_currentChest = chestObj;

					Util.SetLayerAll(_currentChest, LayerMask.NameToLayer("CardChest"));

					_currentChest.transform.SetParent(ChestParent);
					_currentChest.transform.localPosition = Vector3.zero;
					// A 20 degree turn and a uniform scale of 2; SkipCardAnimations restores scale
					// 2 after the chest bounce.
					_currentChest.transform.localRotation = Quaternion.Euler(new Vector3(0, 20, 0));
					_currentChest.transform.localScale = (Vector3.one * 2);

					// Retrieve the animator component from the spawned chest to play idle and open animations
					_chestAnim = _currentChest.GetComponentInChildren<Animator>();

					_chestCardLocator = Util.FindChildRecursive(_currentChest, CARD_LOCATOR_NAME);
					if (_chestCardLocator == null) {
						Log.Error(this, "No card locator found for chest " + chestObj.name);
					}

					SoundManager.PlaySFX("break_stone_layer", 0.1f);

					if (DropEffectLocator != null) {
						EffectController dropEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.CardChestDropEffect, Vector3.zero, default(Quaternion));
						if (dropEffect != null) {
							dropEffect.transform.SetParent(DropEffectLocator);
							dropEffect.transform.localPosition = Vector3.zero;
							dropEffect.transform.localScale = Vector3.one;
							dropEffect.transform.localRotation = Quaternion.identity;
						}
					}

					// The chest's own idle effect starts 0.25 s after the chest lands, if the
					// spawned chest has a CardChestController.
					LeanTween.delayedCall(gameObject, 0.25f, () => {
						if (_currentChest != null) {
							CardChestController chestController = _currentChest.GetComponent<CardChestController>();
							if (chestController != null) {
								chestController.PlayChestIdleEffect();
							}
						}	
					});
					
					PlayChestAnimation("Chest_Idle");						
				}	
			});
		}
	}

	/// <summary>
	/// Hides the tap prompt, plays the tier's open sound and the Chest_Open animation, and starts
	/// the first buildup after the tier delay, for example 2.6 s for a medium-tier chest.
	/// </summary>
	void OpenChest() {

		SoundManager.PlaySFX("tap_chest");

		if (TapLabel != null) {
			TapLabel.SetActive(false);
		}

		UpdateRemaining();
		// _showRemainingNumber is not assigned anywhere in this class, so it keeps its default of
		// false and the remaining-card counter stays hidden.
		if (_showRemainingNumber == true) {
			if (CardRemainingObject != null) {
				CardRemainingObject.SetActive(true);
			}
		}

		playSFXForChest(_chestType);
		PlayChestAnimation("Chest_Open");

		float delay = GetCardSpawnDelay();

		LeanTween.delayedCall(gameObject, delay, () => {
			PlayBuildupAndReveal(true);
		});
	}

	/// <summary>
	/// Only the high and medium tiers have their own sounds; every other chest type plays the
	/// common one.
	/// </summary>
	void playSFXForChest(ChestType chestType) {

		if (chestType == ChestType.ChestHighTier) {
		 	SoundManager.PlaySFX("chest_open_rare");	
		} else if (chestType == ChestType.ChestMediumTier) {
			SoundManager.PlaySFX("chest_open_special");	
		} else {
			SoundManager.PlaySFX("chest_open_common");
		}
	}

	/// <summary>
	/// Checks that layer 0 has the state, by hash, before Play; a missing state is logged instead
	/// of being played.
	/// </summary>
	void PlayChestAnimation(string animName) {
		
		if (_chestAnim != null) {
			
			if (_chestAnim.HasState(0, Animator.StringToHash(animName))) {
				_chestAnim.Play(animName);
			} else {
				Log.Warning(this, "Animation stat not found " + animName + " for " + _chestAnim.name);
			}
		}
	}

	/// <summary>
	/// Low-tier, ad, story and first-time-user chests share the low delay; an unlisted type returns
	/// 0, so the first buildup starts at once.
	/// </summary>
	float GetCardSpawnDelay() {

		float delay = 0;

		switch (_chestType) {
		case ChestType.ChestLowTier:
		case ChestType.ChestAdReward:
		case ChestType.ChestStoryReward:
		case ChestType.ChestFTUE:
			delay = CARD_SPAWN_DELAY_LOW;
			break;
		case ChestType.ChestMediumTier:
			delay = CARD_SPAWN_DELAY_MEDIUM;
			break;
		case ChestType.ChestHighTier:
			delay = CARD_SPAWN_DELAY_HIGH;
			break;
		default:
			Log.Warning(this, "Unsupported chest type " + _chestType);
			break;
		}

		return delay;
	}

	/// <summary>
	/// Scale applied to the chest buildup and reveal effects; an unlisted chest type returns 0,
	/// which scales those effects to nothing.
	/// </summary>
	float GetChestEffectsScale() {

		float scale = 0;

		switch (_chestType) {
		case ChestType.ChestLowTier:
		case ChestType.ChestAdReward:
		case ChestType.ChestStoryReward:
		case ChestType.ChestFTUE:
			scale = 0.7f;
			break;
		case ChestType.ChestMediumTier:
			scale = 0.8f;
			break;
		case ChestType.ChestHighTier:
			scale = 1f;
			break;
		default:
			Log.Warning(this, "Unsupported chest type " + _chestType);
			break;
		}

		return scale;
	}

	void UpdateRemaining(bool animate = false) {

		if (_cards != null && _cards.Count > 0) {

			// The label counts the cards after the one at _keyIndex; with 5 cards and _keyIndex at
			// 1 it shows 5 - 2 = 3.
			int remaining = _keyIndex + 1;
			if (_showRemainingNumber == true) {
				if (CardRemainingLabel != null) {
					CardRemainingLabel.text = (_cards.Count - remaining).ToString();

					// Squashes the label to 1.1 by 0.8 over 0.3 s, then springs it back to full
					// size with an elastic ease.
					LeanTween.scale(CardRemainingLabel.gameObject, new Vector3(1.1f, 0.8f, 1), 0.3f).setOnComplete(() => {
						if (CardRemainingLabel != null) {
							LeanTween.scale(CardRemainingLabel.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutElastic);
						}
					});
				}
			}
		}
	}

	/// <summary>
	/// Epic and any other unlisted rarity fall through to the common sound.
	/// </summary>
	void playSFXForRarity(RarityType rarity) {

		if (rarity == RarityType.Legendary) {
			SoundManager.PlaySFX("prize_legendary_stg");
		} else if (rarity == RarityType.Rare) {
			SoundManager.PlaySFX("prize_rare_stg");
		} else if (rarity == RarityType.Uncommon) {
			SoundManager.PlaySFX("prize_uncommon_stg");
		} else {
			SoundManager.PlaySFX("prize_common_stg");
		}
	}

	/// <summary>
	/// Stops every tween and delayed call on this gameObject, the loading fallback and the tally
	/// sound, and puts the chest and overlays back at rest. Because it also drops pending
	/// gate-reopening calls, callers schedule their new delayed calls after calling it. It runs at
	/// the start of each reveal and before the overview.
	/// </summary>
	void SkipCardAnimations() {

		_loadingObject = false;

		Util.CancelInvoke(this, LoadingFallback);
		LeanTween.cancel(gameObject);

		SoundManager.StopSFX("tally_leaf");

		if (_chestAnim != null) {
			LeanTween.cancel(_chestAnim.gameObject);
			// The chest's Animator object is set back to unit scale and the chest root to scale 2,
			// undoing a bounce cut short.
			_chestAnim.transform.localScale = Vector3.one;
		}

		if (_currentChest != null) {
			LeanTween.cancel(_currentChest);
			_currentChest.transform.localScale = Vector3.one * 2;
			PlayChestAnimation("Chest_Idle_Open");
		}

		if (UpgradeAvailable != null) {
			// Saved before hiding so that ShowAnimalProgress can restore the badge when the next
			// card is the same animal.
			_wasUpgradeVisible = UpgradeAvailable.activeInHierarchy;
			LeanTween.cancel(UpgradeAvailable);
			UpgradeAvailable.SetActive(false);
			UpgradeAvailable.transform.localScale = Vector3.zero;
		}

		if (CanLevelUpFX != null) {
			LeanTween.cancel(CanLevelUpFX);
			CanLevelUpFX.SetActive(false);
		}

		if (DuplicateTitle != null) {
			DuplicateTitle.SetActive(false);
		}

		if (HatBasicInfo != null) {
			HatBasicInfo.SetActive(false);
		}

		if (HatInfoLabel != null) {
			HatInfoLabel.gameObject.SetActive(false);
		}

		if (ProgressObject != null) {
			ProgressObject.SetActive(false);
			ProgressObject.transform.localScale = Vector3.zero;
			LeanTween.cancel(ProgressObject);
		}

		if (AnimalProgressBar != null) {
			LeanTween.cancel(AnimalProgressBar.gameObject);
		}

		if (AnimalProgressLabel != null) {
			LeanTween.cancel(AnimalProgressLabel.gameObject);
		}

		if (_duplicateHatBuildupEffect != null) {
			Destroy(_duplicateHatBuildupEffect.gameObject);
		}
	}

	/// <summary>
	/// Reveals the card at _keyIndex. A card with OriginalItem is shown in two passes: the first
	/// sets _showingDuplicate and shows the original hat without advancing the index, and the
	/// second clears the flag, plays the conversion effect and shows the converted item. For cards
	/// [A, B duplicate, C], the index goes 0 to 1, then stays at 1 for B's first pass and moves to
	/// 2 after its second.
	/// </summary>
	void ShowNextCardGroup(bool showInstant = false) {

		if (_cards != null && _keyIndex < _cards.Count) {
			Card card = _cards[_keyIndex];

			if (card != null) {

				float animDelay = 0.6f;

				bool wasShowingDupe = false;

				// if we were showing dupe, and didnt clear progress - prepare for new card to spawn / update progress
				if (_showingDuplicate == true) {
					wasShowingDupe = true;
					_showingDuplicate = false;
				}

				// The duplicate flag is only raised on a fresh visit, so the second pass of the
				// same card shows the converted item.
				if (card.OriginalItem != null && wasShowingDupe == false) {
					_showingDuplicate = true;
				}

				// On a fresh card the chest bounces and its reveal effect appears after 0.4 s, or
				// at once with a 0.2 s wait when instant. On the second pass of a duplicate the
				// conversion effect plays at the hat with a 0.2 s wait.
				if (wasShowingDupe == false) {
					if (showInstant == false) {
						AnimateChestBounce();
						CreateChestRevealEffect(GetCardOriginalRarity(card), 0.4f);
					} else {
						AnimateChestBounce();
						CreateChestRevealEffect(GetCardOriginalRarity(card), 0f);
						animDelay = BUILDUP_DURATION_COMMON;
					}
				} else {
					CreateDuplicateConvertEffect(card.Rarity);
					animDelay = BUILDUP_DURATION_COMMON;
				}

				// Captured because _keyIndex is advanced at the end of this method, before the
				// delayed callback runs.
				int currentIndex = _keyIndex;
				LeanTween.delayedCall(gameObject, animDelay, () => {

					// Clears the previous card's tweens and overlays before the new card is set
					// up; any delayed calls scheduled after this point survive.
					SkipCardAnimations();

					if (ProgressObject != null) {
						ProgressObject.SetActive(false);
					}

					// On the conversion pass the sound waits 0.5 s for the conversion effect.
					if (wasShowingDupe == true) {
						LeanTween.delayedCall(gameObject, 0.5f, () => {
							playSFXForRarity(card.Rarity);
						});
					} else {
						playSFXForRarity(card.Rarity);	
					}

					// The background sprite name is "card" followed by the rarity's enum name, so
					// a Rare card loads "cardRare".
					string rarity = "card" + card.Rarity;
					if (CardBackground != null) {
						CardBackground.sprite = GameResourceManager.instance.LoadSprite(rarity);
						CardBackground.enabled = true;
					}

					// The first pass of a duplicate always shows the original hat, whatever the
					// card converted into.
					if (_showingDuplicate == true) {

						ShowHatCard(card, true);

					} else {
						// animate is false after a duplicate pass, so the next card starts from
						// the hat's position rather than from the chest.
						if (card.Item is AnimalCardItem) {

							ShowAnimalCard(card, currentIndex, !wasShowingDupe, showInstant);

						} else if (card.Item is HatItem) {
						
							ShowHatCard(card, !wasShowingDupe);

						} else if (card.Item is AnimalItem) {
						
							ShowNewAnimalCard(card, !wasShowingDupe);

						} else {
							ShowOtherItemCard(card, !wasShowingDupe, showInstant);
						}
					}
				});
			} else {
				// A null entry reopens the gate without showing anything, and the index still
				// advances below.
				_canClickToProceed = true;
			}
			
			if (_showingDuplicate == false) {
				_keyIndex++;
			}
		}
	}

	RarityType GetCardOriginalRarity(Card card) {

		// Chooses which rarity drives the buildup and the chest reveal effect, so a converted
		// duplicate gets the buildup of what it was drawn as.
		RarityType rarity = card.Rarity;
		
		// we actually need to check the original rarity of the item in the event of a duplicate conversion, as .Rarity will be the rarity the duplicate converted to (always Common right now)
		if (card.OriginalItem != null) {
			rarity = card.OriginalRarity;
		}

		return rarity;
	}

	/// <summary>
	/// Tutorial step 1 goes to the park menu through a leaf transition, its state holding the action
	/// queue until the park closes. Otherwise the chest-check states are popped and the menu closes.
	/// </summary>
	void DismissPanel() {

		// Unlocks the camera locked in Start, and pops the card chest check state in both the
		// tutorial branch and the normal branch.
		CameraManager.Lock(false);

		if (GameManager.ActionFSM != null) {
			GameManager.ActionFSM.PopState(typeof(ActionCardChestCheck).Name);
		}

		if (PlayerState.GetCardTutorialStep() == 1) {		
			SafariParkTransitionController.TransitionLeavesIn(delegate {
				// The callback runs after the leaf transition, so it checks that the menu still
				// exists before popping it and changing states.
				if (this != null && gameObject != null) {
					PlayerState.SetLastSafariParkLoaded("RnForest_Park_A");
					MenuManager.PopMenu(gameObject);
					GameManager.ActionFSM.PushState(new ActionPostGameSafari(), true);
					GameManager.ActionFSM.PopState(typeof(ActionLevelNodeChestCheck).Name);
					GameManager.ActionFSM.PopState(typeof(ActionIntroChestCheck).Name);
				}				
			});
		} else {

			if (GameManager.ActionFSM != null) {
				GameManager.ActionFSM.PopState(typeof(ActionLevelNodeChestCheck).Name);
				GameManager.ActionFSM.PopState(typeof(ActionIntroChestCheck).Name);
			}

			// Pairs with the CHEST_MENU_OPENED event raised in Start.
			WorldEventManager.TriggerEvent(WorldEventType.CHEST_MENU_CLOSED, null);
			MenuManager.PopMenu(gameObject, 0f, false);
		}
	}

	/// <summary>
	/// Shows a hat as a spinning 3D model rather than as a card. For a duplicate it shows the
	/// duplicate title and description and spawns the original hat. For a new hat it shows the
	/// basic info panel, records _gotHatThisChest and spawns that hat. Every card field is then
	/// blanked and the gate reopens 0.5 s later.
	/// </summary>
	void ShowHatCard(Card card, bool animate = true) {

		if (card != null) {

			if (card.OriginalItem != null) {

				HatItem origHat = (card.OriginalItem as HatItem);

				if (DuplicateTitle != null) {
					DuplicateTitle.SetActive(true);
				}

				if (ChestRemainingLabel != null) {
					ChestRemainingLabel.text = Localizer.Key("duplicate_item_desc");
					ChestRemainingLabel.gameObject.SetActive(true);
				}

				if (origHat != null) {
					SpawnHat(origHat.Type);
				}

			} else {

				if (HatBasicInfo != null) {
					HatBasicInfo.SetActive(true);
				}

				_gotHatThisChest = true;

				HatItem hat = (card.Item as HatItem);
				if (hat != null) {
					SpawnHat(hat.Type);
				}
			}
		}

		_currentAnimalName = string.Empty;

		UpdateRemaining(true);

		if (CardCount != null) {
			CardCount.text = string.Empty;
		}

		if (CardIcon != null) {
			CardIcon.gameObject.SetActive(false);
		}

		if (CardIconNonOverlay != null) {
			CardIconNonOverlay.gameObject.SetActive(false);
		}

		if (CardRarity != null) {
			CardRarity.text = string.Empty;
		}

		// Make sure the rarity type is specified and not the rarity for 'Original Item'
		if (HatInfoLabel != null && _showingDuplicate == false) {
			
			string rarityName = card.Rarity.ToString();

			if (string.IsNullOrEmpty(rarityName) == false) {
				// The localized rarity name, such as the value for key "rare", is passed as the
				// argument of the "new_hat_title" string.
				HatInfoLabel.text = Localizer.Key("new_hat_title", new string[] { Localizer.Key(rarityName.ToLower()) });
				HatInfoLabel.gameObject.SetActive(true);
			}
		}

		if (CardBackground != null) {
			CardBackground.enabled = false;
		}

		if (CardTitle != null) {
			CardTitle.text = string.Empty;
		}

		if (AnimController != null) {
			if (animate == true) {
				AnimController.Play(_openAnim, -1, 0);
			}
		}

		if (ProgressObject != null) {
			ProgressObject.SetActive(false);
		}

		if (UpgradeAvailable != null) {
			LeanTween.cancel(UpgradeAvailable);
			UpgradeAvailable.SetActive(false);
		}

		LeanTween.delayedCall(gameObject, 0.5f, () => {
			_canClickToProceed = true;
		});
	}

	/// <summary>
	/// Shows a whole new animal as a 3D model, with the item's localized name as the title and the
	/// token icon and count hidden. SpawnNewAnimal always reloads the model.
	/// </summary>
	void ShowNewAnimalCard(Card card, bool animate = true) {

		if (card != null) {

			AnimalItem animal = (card.Item as AnimalItem);
			if (animal != null) {

				int cardCount = animal.Amount;
				_currentAnimalName = string.Empty;

				SpawnNewAnimal(animal.Type);

				UpdateRemaining(true);

				if (CardCount != null) {
					CardCount.text = string.Empty;
				}

				if (CardIcon != null) {
					CardIcon.gameObject.SetActive(false);
				}

				if (CardIconNonOverlay != null) {
					CardIconNonOverlay.gameObject.SetActive(false);
				}

				if (CardRarity != null) {
					CardRarity.text = string.Empty;
				}

				if (HatInfoLabel != null) {
					HatInfoLabel.text = Localizer.Key("new_chest_animal");
					HatInfoLabel.gameObject.SetActive(true);
				}

				if (CardBackground != null) {
					CardBackground.enabled = false;
				}

				if (CardTitle != null) {
					CardTitle.text = animal.GetLocalization();
				}

				if (AnimController != null) {
					if (animate == true) {
						AnimController.Play(_openAnim, -1, 0);
					}
				}

				if (ProgressObject != null) {
					ProgressObject.SetActive(false);
				}

				if (UpgradeAvailable != null) {
					LeanTween.cancel(UpgradeAvailable);
					UpgradeAvailable.SetActive(false);
				}

				LeanTween.delayedCall(gameObject, 0.5f, () => {
					_canClickToProceed = true;
				});
			}
		}
	}

	/// <summary>
	/// Shows any reward that is neither an animal, an animal token card nor a hat. Any model on
	/// screen is despawned, so the card lands centred with its count written as "x" plus the
	/// amount, for example "x50".
	/// </summary>
	void ShowOtherItemCard(Card card, bool animate = true, bool showInstant = false) {
		
		RedeemableItem item = card.Item;

		int cardCount = item.Amount;

		_currentAnimalName = string.Empty;

		DespawnObject();

		UpdateRemaining(true);

		if (CardCount != null) {
			CardCount.text = "x" + item.Amount;
		}

		if (HatInfoLabel != null) {
			HatInfoLabel.gameObject.SetActive(false);
		}

		if (CardIconNonOverlay != null) {
			CardIconNonOverlay.sprite = item.GetRewardSprite();
			CardIconNonOverlay.gameObject.SetActive(true);
		}

		if (CardIcon != null) {
			CardIcon.gameObject.SetActive(false);
		}

		if (CardRarity != null) {
			string rarityName = card.Rarity.ToString();
			
			if (string.IsNullOrEmpty(rarityName) == false) {
				CardRarity.text = Localizer.Key(rarityName.ToLower());
			}
		}

		if (CardTitle != null) {
			CardTitle.text = item.GetLocalization();
		}

		// centered is true here, which zeroes the landing x in AnimateCard because no model stands
		// beside the card.
		AnimateCard(card.Rarity, true, animate, showInstant);

		if (AnimController != null) {
			if (animate == true) {
				AnimController.Play(_openAnim, -1, 0);
			}
		}

		if (ProgressObject != null) {
			ProgressObject.SetActive(false);
		}

		if (UpgradeAvailable != null) {
			LeanTween.cancel(UpgradeAvailable);
			UpgradeAvailable.SetActive(false);
		}

		LeanTween.delayedCall(gameObject, 0.5f, () => {
			_canClickToProceed = true;
		});
	}

	/// <summary>
	/// Shows an animal token card next to that animal's 3D model and its rank progress. When
	/// animate is false, the previous pass showed a duplicate hat: the hat is despawned, the menu
	/// plays the duplicate-hat animation and the animal appears 0.5 s later. cardIndex lets
	/// ShowAnimalProgress leave out later cards of the same animal.
	/// </summary>
	void ShowAnimalCard(Card card, int cardIndex, bool animate = true, bool showInstant = false) {
		
		AnimalCardItem item = (card.Item as AnimalCardItem);

		int cardCount = item.Amount;
		float spawnDelay = 0;

		// If we were dupe showing, meaning 3d animal is displayed along with duplicate hat at the time of animal card reveal, delay the animal mesh so it doesnt just kind of magically only show up
		if (animate == false) {
			spawnDelay = 0.5f;
			DespawnObject();
		}

		UpdateRemaining(true);

		if (CardCount != null) {
			CardCount.text = "x" + cardCount;
		}

		if (HatInfoLabel != null) {
			HatInfoLabel.gameObject.SetActive(false);
		}

		string animalToken = AnimalConfig.instance.GetTokenName(item.AnimalId);
		if (string.IsNullOrEmpty(animalToken) == false && CardIcon != null) {
			CardIcon.sprite = GameResourceManager.instance.LoadSprite(animalToken);
			// Token sprites are drawn with the bronze token colour from GameConst.
			CardIcon.color = GameConst.COLOR_TOKEN_BRONZE;
			CardIcon.gameObject.SetActive(true);
		}

		if (CardIconNonOverlay != null) {
			CardIconNonOverlay.gameObject.SetActive(false);
		}

		if (CardRarity != null) {
			string rarityName = card.Rarity.ToString();
			
			if (string.IsNullOrEmpty(rarityName) == false) {
				CardRarity.text = Localizer.Key(rarityName.ToLower());
			}
		}

		if (CardTitle != null) {
			string animalName = AnimalConfig.instance.GetLocKey(item.AnimalId);
			if (string.IsNullOrEmpty(animalName) == false) {
				// The localized animal name is passed as the argument of "card_animal_tokens".
				CardTitle.text = Localizer.Key("card_animal_tokens", new string[] { Localizer.Key(animalName) });
			}
		}

		AnimateCard(card.Rarity, false, animate, showInstant);

		// SpawnAnimal keeps the current model when the animal is unchanged, and the progress bar
		// is shown right after it.
		LeanTween.delayedCall(gameObject, spawnDelay, () => {
			SpawnAnimal(item.AnimalId);
			ShowAnimalProgress(item.AnimalId, cardCount, cardIndex);
		});

		if (AnimController != null) {
			if (animate == true) {
				AnimController.Play(_openAnim, -1, 0);
			} else {
				AnimController.Play(_openDupeHatAnim, -1, 0);
			}
		}

		LeanTween.delayedCall(gameObject, 0.5f, () => {
			_canClickToProceed = true;
		});
	}

	/// <summary>
	/// Three 0.2 s squash-and-stretch steps relative to the current scale. At scale 2 the chest
	/// goes to (2.6, 1.4, 2), then to (1.4, 2.6, 2), then back to (2, 2, 2).
	/// </summary>
	void AnimateChestBounce() {
		if (_currentChest != null) {

			Vector3 originalScale = _currentChest.transform.localScale;

			LeanTween.scale(_currentChest, new Vector3(originalScale.x * 1.3f, originalScale.y * 0.7f, originalScale.z * 1), BUILDUP_DURATION_COMMON).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() => {
				if (_currentChest != null) {
					LeanTween.scale(_currentChest, new Vector3(originalScale.x * 0.7f, originalScale.y * 1.3f, originalScale.z * 1), BUILDUP_DURATION_COMMON).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() => {	
						if (_currentChest != null) {
							LeanTween.scale(_currentChest, originalScale, BUILDUP_DURATION_COMMON).setEase(LeanTweenType.easeInOutQuad);
						}
					});
				}
			});
		}
	}

	/// <summary>
	/// Places the card at the chest's card locator, or just above the hat when not flying from the
	/// chest, then tweens its local position to the landing spot with an overshoot. The move takes
	/// 0.5 s, or 0.2 s when instant, and from the hat it starts 0.5 s late. When it ends, the
	/// card's idle effect starts, and cards other than Common also get a reveal effect.
	/// </summary>
	void AnimateCard(RarityType rarity, bool centered = false, bool animateFromChest = true, bool showInstant = false) {

		float delay = 0;
		if (animateFromChest == false) {
			delay = 0.5f;
		}

		if (CardObject != null) {
			LeanTween.cancel(CardObject);
			CardObject.SetActive(true);

			if (_chestCardLocator != null) {
			
				Vector3 startPos = new Vector3();
				Vector3 landingPos = _cardLandingPosition;

				if (animateFromChest == true) {
					startPos = _chestCardLocator.transform.position;
				} else {
					if (HatParent != null) {
						startPos = HatParent.transform.position + new Vector3(0, 0.03f, 0);	
					}
				}

				// The start is a world position while the target is a local position, so the card
				// appears on the locator and then moves within its own parent.
				CardObject.transform.position = startPos;	

				if (centered == true) {
					// Only x is zeroed, so a centred card keeps the landing height and depth.
					landingPos.x = 0;
				}

				float animDuration = 0.5f;
				if (showInstant == true) {
					animDuration = BUILDUP_DURATION_COMMON;
				}

				if (animateFromChest == true) {
					LeanTween.moveLocal(CardObject, landingPos, animDuration).setEase(LeanTweenType.easeOutBack);
				} else {
					LeanTween.moveLocal(CardObject, landingPos, animDuration).setEase(LeanTweenType.easeOutBack).setDelay(delay);
				}

				// Only one idle effect is kept alive; the earlier one is removed before the card's
				// own effect is created.
				if (_currentObjectIdleEffect != null) {
					Destroy(_currentObjectIdleEffect.gameObject);
				}

				LeanTween.delayedCall(gameObject, animDuration + delay, () => {

					CreateCardIdleEffect(rarity);

					if (rarity != RarityType.Common) {

						CreateCardRevealEffect(rarity);

						//parent reveal to object
						if (_currentChestRevealEffect != null && CardObject != null) {
							_currentObjectRevealEffect.transform.SetParent(CardObject.transform);
							_currentObjectRevealEffect.transform.localPosition = Vector3.zero;
							_currentObjectRevealEffect.transform.localRotation = Quaternion.identity;	
						}
					}
				});
			}
		}
	}

	/// <summary>
	/// Replaces the model on screen with the named hat. Before the asynchronous load it marks
	/// loading and arms LoadingFallback, so taps come back after 3 s even if the callback never
	/// arrives. An unknown hat name loads nothing and does not set the loading flag.
	/// </summary>
	void SpawnHat(string hatName) {

		DespawnObject();

		if (_currentObject == null && string.IsNullOrEmpty(hatName) == false) {

			HatData hat = ServiceManager.GachaService.GetHat(hatName);
			if (hat != null) {
				_loadingObject = true;
				Util.Invoke(this, LoadingFallback, _loadingFallbackDelay);
				_currentHatData = hat;
				AssetLoader.Spawn<WorldAnimalLoader>(gameObject, hat.PrefabName, HatItemSpawned);
			}
		}
	}

	void SpawnAnimal(string animal) {

		// The model is reloaded only when nothing is shown or the animal differs; consecutive
		// token cards for the same animal keep the model and play its celebration again.
		if (_currentObject == null || animal.Equals(_currentAnimalName) == false) {

			_sameAnimal = false;

			DespawnObject();

			// Recorded so the next token card can be compared, and so AnimalSpawned can load the
			// hat for this animal.
			_currentAnimalName = animal;

			if (_currentObject == null && string.IsNullOrEmpty(animal) == false) {

				string prefabName = AnimalConfig.instance.GetAnimalPrefabName(animal);
			
				if (string.IsNullOrEmpty(prefabName) == false) {
					_loadingObject = true;
					Util.Invoke(this, LoadingFallback, _loadingFallbackDelay);
					AssetLoader.Spawn<WorldAnimalLoader>(gameObject, prefabName, AnimalSpawned);
				}
			}	
		} else {

			if (_currentObject != null) {
				_sameAnimal = true;

				AnimalController animController = _currentObject.GetComponent<AnimalController>();
				if (animController != null) {
					animController.PlayCardCelebration();
				}
			}
		}
	}

	void SpawnNewAnimal(string animal) {

		// Always reloads, and clears _currentAnimalName so that a token card for the same animal
		// afterwards spawns the model again in the token-card layout.
		_sameAnimal = false;

		DespawnObject();

		_currentAnimalName = string.Empty;

		if (_currentObject == null && string.IsNullOrEmpty(animal) == false) {

			string prefabName = AnimalConfig.instance.GetAnimalPrefabName(animal);
			
			if (string.IsNullOrEmpty(prefabName) == false) {
				_loadingObject = true;
				Util.Invoke(this, LoadingFallback, _loadingFallbackDelay);
				AssetLoader.Spawn<WorldAnimalLoader>(gameObject, prefabName, NewAnimalSpawned);
			}
		}	
	}

	/// <summary>
	/// Takes the loaded animal as the current object and clears the loading flag. When the parent
	/// and the level-up effect are set, it places the model at local x 5 inside ObjectParent,
	/// attaches the level-up effect and walks the model to x 0 over 1 s, then celebrates.
	/// </summary>
	void AnimalSpawned(GameObject animal) {

		if (animal != null) {

			_loadingObject = false;
			_currentObject = animal;

			if (_currentObject != null && ObjectParent != null && CanLevelUpFX != null) {
				Util.SetLayerAll(_currentObject, LayerMask.NameToLayer("CardChest"));
				_currentObject.transform.SetParent(ObjectParent.transform);
				_currentObject.transform.localPosition = new Vector3(5.0f, 0.0f, 0.0f);
				_currentObject.transform.localRotation = Quaternion.identity;
				_currentObject.transform.localScale = Vector3.one;

				AnimalController animController = _currentObject.GetComponent<AnimalController>();
				if (animController != null) {
					// The effect is reparented only when the model has an AnimalController; Update
					// then keeps it over the body.
					CanLevelUpFX.transform.SetParent(_currentObject.transform);
					CanLevelUpFX.transform.localPosition = Vector3.zero;
					animController.ForceWalk(false);

					if (string.IsNullOrEmpty(_currentAnimalName) == false) {
						animController.LoadHatFromAnimalName(_currentAnimalName);
					}

					LeanTween.moveLocalX(_currentObject, 0, 1).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => {
						if (animController != null) {
							animController.PlayCardCelebration();
						}
					});
				}
			}
		}
	}

	/// <summary>
	/// Places a new animal under NewAnimalParent at scale 0 on the chest's card locator. It then
	/// spins without end, one turn every 13 s, while it grows to full size and moves to the centre
	/// over 0.7 s, and finishes with a pulse to 1.2 and back.
	/// </summary>
	void NewAnimalSpawned(GameObject animal) {

		if (animal != null) {

			_loadingObject = false;
			_currentObject = animal;

			if (_currentObject != null && NewAnimalParent != null && _chestCardLocator != null) {
				Util.SetLayerAll(_currentObject, LayerMask.NameToLayer("CardChest"));
				_currentObject.transform.SetParent(NewAnimalParent);
				_currentObject.transform.localPosition = new Vector3(0f, -1.5f, 0f);
				_currentObject.transform.localRotation = Quaternion.identity;
				_currentObject.transform.localScale = Vector3.zero;

				AnimalController animController = _currentObject.GetComponent<AnimalController>();
				if (animController != null) {
					animController.PlayCardCelebration();

					// instantiate legendary idle effect
					CreateNewAnimalIdleEffect();

					// start a rotation tween
					LeanTween.rotateAroundLocal(_currentObject, Vector3.up, 360, 13f).setRepeat(-1);

					// scale up our animal
					LeanTween.scale(_currentObject, Vector3.one, 0.7f).setEase(LeanTweenType.easeOutBack);

					// tween to center
					_currentObject.transform.position = _chestCardLocator.transform.position;
					LeanTween.moveLocal(_currentObject, Vector3.zero, 0.7f).setEase(LeanTweenType.easeOutBack).setOnComplete(() => {
						// scale up to cause an impact pulse
						LeanTween.scale(_currentObject, Vector3.one * 1.2f, BUILDUP_DURATION_COMMON).setOnComplete(() => {
							LeanTween.scale(_currentObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
						});
					});
				}
			}
		}
	}

	/// <summary>
	/// Places the loaded hat under HatParent at scale 0 on the chest's card locator, with a glow
	/// chosen from _currentHatData's rarity. It then spins one turn every 5 s without end, while it
	/// grows to twice its size and moves to the centre over 0.7 s.
	/// </summary>
	void HatItemSpawned(GameObject hat) {
	
		if (hat != null) {

			_loadingObject = false;
			_currentObject = hat;

			if (_currentObject != null && HatParent != null && _chestCardLocator != null) {

				CreateHatIdleEffect(_currentHatData.Rarity);

				Util.SetLayerAll(_currentObject, LayerMask.NameToLayer("CardChest"));
				_currentObject.transform.SetParent(HatParent.transform);
				_currentObject.transform.localPosition = new Vector3(0f, -1.5f, 0f);
				_currentObject.transform.localRotation = Quaternion.identity;
				_currentObject.transform.localScale = Vector3.zero;

				LeanTween.rotateAroundLocal(_currentObject, Vector3.up, 360, 5f).setRepeat(-1);

				LeanTween.scale(_currentObject, Vector3.one * 2, 0.7f).setEase(LeanTweenType.easeOutBack);
				
				_currentObject.transform.position = _chestCardLocator.transform.position;
				// After reaching the centre, the hat gets a short scale pulse and settles back at
				// scale 2.
				LeanTween.moveLocal(_currentObject, Vector3.zero, 0.7f).setEase(LeanTweenType.easeOutBack).setOnComplete(() => {
					if (_currentObject != null) {
						LeanTween.scale(_currentObject, Vector3.one * CARD_SPAWN_DELAY_HIGH, BUILDUP_DURATION_COMMON).setOnComplete(() => {
							if (_currentObject != null) {
								LeanTween.scale(_currentObject, Vector3.one * 2, 0.5f).setEase(LeanTweenType.easeOutBack);	
							}
						});
					}
				});
			}
		}
	}

	/// <summary>
	/// Buildup for the second pass of a duplicate. It stops the hat's spin and grow tweens, shakes
	/// it by rotating and moving it left and right in ping-pong loops, and runs a
	/// squash-and-stretch sequence with a hop. It also hides the duplicate title and description,
	/// all within the 1 s wait set in PlayBuildupAndReveal.
	/// </summary>
	void PulseHatAnimation() {

		if (DuplicateTitle != null) {
			DuplicateTitle.SetActive(false);
		}

		if (_currentObject != null) {

			if (LeanTween.isTweening(_currentObject) == true) {
				LeanTween.cancel(_currentObject);
			}

			LeanTween.rotateAround(_currentObject, new Vector3(0,0,1), 5, 0.025f).setEase(LeanTweenType.easeInSine);
			LeanTween.moveLocalX(_currentObject, Random.Range(-0.075f, -0.06f), 0.025f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
				{
					if (_currentObject != null) {
						// Each ping-pong loop reverses the step, so the hat rocks back and forth
						// through the repeats rather than turning further each time.
						LeanTween.rotateAround(_currentObject, new Vector3(0,0,1), -5, 0.05f).setEase(LeanTweenType.easeInOutSine).setRepeat(13).setLoopPingPong();
						LeanTween.moveLocalX(_currentObject, Random.Range(0.06f, 0.075f), 0.05f).setEase(LeanTweenType.easeInOutSine).setRepeat(11).setLoopPingPong();

						LeanTween.scale(_currentObject, new Vector3(1.65f, 2.4f, 1.65f), 0.4f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => {		
							if (_currentObject != null) {
								LeanTween.scale(_currentObject, new Vector3(2.6f, 1.4f, 2.6f), 0.15f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() => {
									if (_currentObject != null) {
										LeanTween.scale(_currentObject, new Vector3(1.5f, 2.9f, 1.5f), 0.15f).setEase(LeanTweenType.easeInExpo);
										// Delays stagger the final moves: a rise to y 0.75 at 0.15
										// s, a drop to y -0.15 at 0.35 s and a last squash at 0.55
										// s, all measured from this callback.
										LeanTween.moveLocalY(_currentObject, 0.75f, BUILDUP_DURATION_COMMON).setEase(LeanTweenType.easeOutExpo).setDelay(0.15f);
										LeanTween.scale(_currentObject, new Vector3(2, 2, 2), BUILDUP_DURATION_COMMON).setEase(LeanTweenType.easeOutQuad).setDelay(0.175f);

										LeanTween.scale(_currentObject, new Vector3(1.75f, 2.5f, 1.75f), BUILDUP_DURATION_COMMON).setEase(LeanTweenType.easeInBack).setDelay(0.375f);
										LeanTween.moveLocalY(_currentObject, -0.15f, BUILDUP_DURATION_COMMON).setEase(LeanTweenType.easeInExpo).setDelay(0.35f);
						
										LeanTween.scale(_currentObject, new Vector3(2.3f, 1.5f, 2.3f), BUILDUP_DURATION_COMMON).setEase(LeanTweenType.easeOutQuart).setDelay(0.55f);
									}
								});
							}
						});
					}
				});

			if (ChestRemainingLabel != null) {
				ChestRemainingLabel.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Unblocks taps when a model load has not reported back within _loadingFallbackDelay seconds.
	/// </summary>
	void LoadingFallback() {
		_loadingObject = false;
	}

	/// <summary>
	/// Common, Uncommon and Legendary hats share the uncommon glow; Rare and Epic have their own.
	/// An unlisted rarity is logged and the default EffectData is passed on.
	/// </summary>
	void CreateHatIdleEffect(RarityType rarity) {

		if (_currentObjectIdleEffect != null) {
		    Destroy(_currentObjectIdleEffect.gameObject);
		}

		EffectData idleEffect = new EffectData();

		switch (rarity) {
		case RarityType.Common:
		case RarityType.Uncommon:
		case RarityType.Legendary:
			idleEffect = ParticleManager.instance.GachaHatGlowUncommonEffect;
			break;
		case RarityType.Rare:
			idleEffect = ParticleManager.instance.GachaHatGlowRareEffect;
			break;
		case RarityType.Epic:
		 	idleEffect = ParticleManager.instance.GachaHatGlowEpicEffect;
		 	break;
	 	default:
			Log.Error(this, "Unknown rarity type " + rarity);
		 	break;
		}

		_currentObjectIdleEffect = ParticleManager.instance.CreateEffect(idleEffect, Vector3.zero, default(Quaternion));

		if (_currentObjectIdleEffect != null && HatParent != null) {
			_currentObjectIdleEffect.transform.SetParent(HatParent.transform);
			_currentObjectIdleEffect.transform.localRotation = Quaternion.identity;
			// The glow sits one unit forward of the hat parent along its local z axis.
			_currentObjectIdleEffect.transform.localPosition = new Vector3(0f, 0f, 1f);
			_currentObjectIdleEffect.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Creates the legendary glow for a new animal under HatParent at 1.5 times scale, stored as
	/// the current idle effect.
	/// </summary>
	void CreateNewAnimalIdleEffect() {

		_currentObjectIdleEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.GachaAnimalGlowLegendaryEffect, Vector3.zero, default(Quaternion));

		if (_currentObjectIdleEffect != null && HatParent != null) {
			_currentObjectIdleEffect.transform.SetParent(HatParent.transform);
			_currentObjectIdleEffect.transform.localRotation = Quaternion.identity;
			_currentObjectIdleEffect.transform.localPosition = new Vector3(0f, 0f, 1f);
			_currentObjectIdleEffect.transform.localScale = Vector3.one * 1.5f;
		}
	}

	/// <summary>
	/// Chooses the conversion burst from the converted card's rarity; Legendary has no burst and is
	/// logged like an unlisted rarity. The effect is stored in _currentChestRevealEffect, placed on
	/// the hat at 0.4 of its scale and turned to face like the canvas.
	/// </summary>
	void CreateDuplicateConvertEffect(RarityType rarity, float delay = 0f) {

		LeanTween.delayedCall(gameObject, delay, () => {

			EffectData chestRevealEffect = new EffectData();

			switch (rarity) {
			case RarityType.Common:
				chestRevealEffect = ParticleManager.instance.DuplicateConvertCommonEffect;
				break;
			case RarityType.Uncommon:
				chestRevealEffect = ParticleManager.instance.DuplicateConvertUncommonEffect;
				break;
			case RarityType.Rare:
				chestRevealEffect = ParticleManager.instance.DuplicateConvertRareEffect;
				break;
			case RarityType.Epic:
				chestRevealEffect = ParticleManager.instance.DuplicateConvertEpicEffect;
				break;
			case RarityType.Legendary:
			default:
				Log.Error(this, "Unknown rarity type " + rarity);
				break;
			}

			_currentChestRevealEffect = ParticleManager.instance.CreateEffect(chestRevealEffect, Vector3.zero, default(Quaternion));

			if (_currentChestRevealEffect != null && HatParent != null && MainCanvas != null) {
				_currentChestRevealEffect.transform.SetParent(HatParent);
				_currentChestRevealEffect.transform.localScale *= 0.4f;
				_currentChestRevealEffect.transform.localPosition = new Vector3(0f, 0f, 0);
				_currentChestRevealEffect.transform.rotation = MainCanvas.transform.rotation;
			}
		});
	}

	void CreateDuplicateHatBuildupEffect() {

	    // Stored separately so that SkipCardAnimations can destroy it when the conversion reveal
	    // begins.
	    _duplicateHatBuildupEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.DuplicateHatBuildupEffect, Vector3.zero, default(Quaternion));

		if (_duplicateHatBuildupEffect != null && HatParent != null && MainCanvas != null) {
			_duplicateHatBuildupEffect.transform.SetParent(HatParent);
			_duplicateHatBuildupEffect.transform.localScale *= 0.4f;
			_duplicateHatBuildupEffect.transform.localPosition = new Vector3(0f, 0f, 0);
			_duplicateHatBuildupEffect.transform.rotation = MainCanvas.transform.rotation;
		}
	}

	/// <summary>
	/// After the given delay, creates the rarity's reveal burst on the chest, scaled by chest tier
	/// (0.8 for a medium chest) and turned to face like the canvas.
	/// </summary>
	void CreateChestRevealEffect(RarityType rarity, float delay = 0f) {

		LeanTween.delayedCall(gameObject, delay, () => {

			EffectData chestRevealEffect = new EffectData();

			switch (rarity) {
			case RarityType.Common:
				chestRevealEffect = ParticleManager.instance.CardChestRevealCommonEffect;
				break;
			case RarityType.Uncommon:
				chestRevealEffect = ParticleManager.instance.CardChestRevealUncommonEffect;
				break;
			case RarityType.Rare:
				chestRevealEffect = ParticleManager.instance.CardChestRevealRareEffect;
				break;
			case RarityType.Epic:
				chestRevealEffect = ParticleManager.instance.CardChestRevealEpicEffect;
				break;
			case RarityType.Legendary:
				chestRevealEffect = ParticleManager.instance.CardChestRevealLegendaryEffect;
				break;
			default:
				Log.Error(this, "Unknown rarity type " + rarity);
				break;
			}

			_currentChestRevealEffect = ParticleManager.instance.CreateEffect(chestRevealEffect, Vector3.zero, default(Quaternion));

			if (_currentChestRevealEffect != null && ChestParent != null && MainCanvas != null) {
				_currentChestRevealEffect.transform.SetParent(ChestParent);

				float effectScale = GetChestEffectsScale();

				_currentChestRevealEffect.transform.localScale = Vector3.one * effectScale;
				_currentChestRevealEffect.transform.localPosition = Vector3.zero;
				_currentChestRevealEffect.transform.rotation = MainCanvas.transform.rotation;
			}
		});
	}

	void CreateChestBuildupEffect(RarityType rarity) {

		// want to make sure we dont accidentaly instantiate these effects more than once
		if (_currentChestBuildupEffect != null) {
			Destroy(_currentChestBuildupEffect.gameObject);
		}

		EffectData chestBuildUpEffect = new EffectData();

		switch (rarity) {
		case RarityType.Common:
			// PlayBuildupAndReveal never calls this for Common, so this branch only logs.
			Log.Warning(this, "Common rarity has no chest build up effect.");
			break;
		case RarityType.Uncommon:
			chestBuildUpEffect = ParticleManager.instance.CardChestBuildupUncommonEffect;
			break;
		case RarityType.Rare:
			chestBuildUpEffect = ParticleManager.instance.CardChestBuildupRareEffect;
			break;
		case RarityType.Epic:
			chestBuildUpEffect = ParticleManager.instance.CardChestBuildupEpicEffect;
			break;
		case RarityType.Legendary:
			chestBuildUpEffect = ParticleManager.instance.CardChestBuildupLegendaryEffect;
			break;
		default:
			Log.Error(this, "Unknown rarity type " + rarity);
			break;
		}

		_currentChestBuildupEffect = ParticleManager.instance.CreateEffect(chestBuildUpEffect, Vector3.zero, default(Quaternion));

		if (_currentChestBuildupEffect != null && ChestParent != null && MainCanvas != null) {
			_currentChestBuildupEffect.transform.SetParent(ChestParent);

			float effectScale = GetChestEffectsScale();

			_currentChestBuildupEffect.transform.localScale = Vector3.one * effectScale;
			_currentChestBuildupEffect.transform.localPosition = Vector3.zero;
			_currentChestBuildupEffect.transform.rotation = MainCanvas.transform.rotation;
		}
	}

	/// <summary>
	/// Creates the card's idle glow at the card and parents it there, so it follows CardObject from
	/// then on; Legendary has no card glow and only logs.
	/// </summary>
	void CreateCardIdleEffect(RarityType rarity) {

		EffectData cardEffect = new EffectData();

		switch (rarity) {
		case RarityType.Common:
			cardEffect = ParticleManager.instance.CardIdleCommonEffect;
			break;
		case RarityType.Uncommon:
			cardEffect = ParticleManager.instance.CardIdleUncommonEffect;			
			break;
		case RarityType.Rare:
			cardEffect = ParticleManager.instance.CardIdleRareEffect;
			break;
		case RarityType.Epic:
			cardEffect = ParticleManager.instance.CardIdleEpicEffect;
			break;
		case RarityType.Legendary:
			Log.Warning(this, "Attempting to create card idle effect that does not exist. Legendary has no cards only animals.");
			break;
		default:
			Log.Error(this, "Unknown rarity type " + rarity);
			break;
		}

		_currentObjectIdleEffect = ParticleManager.instance.CreateEffect(cardEffect, CardObject.transform.position, default(Quaternion));
		if (_currentObjectIdleEffect != null) {
			_currentObjectIdleEffect.transform.SetParent(CardObject.transform);
			_currentObjectIdleEffect.transform.localPosition = Vector3.zero;
			_currentObjectIdleEffect.transform.localRotation = Quaternion.identity;
			_currentObjectIdleEffect.transform.localScale = Vector3.one;
		}
	}

	void CreateCardRevealEffect(RarityType rarity) {

		EffectData cardRevealEffect = new EffectData();

		switch (rarity) {
		case RarityType.Common:
			Log.Warning(this, "Attempting to create effect that doesn't exist. Common cards do not have a reveal effect");
			break;
		case RarityType.Uncommon:
			cardRevealEffect = ParticleManager.instance.CardRevealUncommonEffect;
			break;
		case RarityType.Rare:
			cardRevealEffect = ParticleManager.instance.CardRevealRareEffect;
			break;
		case RarityType.Epic:
			cardRevealEffect = ParticleManager.instance.CardRevealEpicEffect;
			break;
		case RarityType.Legendary:
			Log.Warning(this, "Attempting to create card reveal effect that does not exist. Legendary has no cards only animals.");
			break;
		default:
			Log.Error(this, "Unknown rarity type " + rarity);
			break;
		}

		// Created at the card's current world position and not parented here; AnimateCard
		// reparents it to the card.
		_currentObjectRevealEffect = ParticleManager.instance.CreateEffect(cardRevealEffect, CardObject.transform.position, default(Quaternion));
	}

	/// <summary>
	/// Buildup wait per rarity: 0.2, 0.5, 0.75, 1.5 and 2.25 s from Common to Legendary. An
	/// unlisted rarity logs an error and returns 0.
	/// </summary>
	float GetBuildupDuration(RarityType rarity) {
		float duration = 0f;

		switch (rarity) {
		case RarityType.Common:
			duration = BUILDUP_DURATION_COMMON;
			break;
		case RarityType.Uncommon:
			duration = BUILDUP_DURATION_UNCOMMON;
			break;
		case RarityType.Rare:
			duration = BUILDUP_DURATION_RARE;
			break;
		case RarityType.Epic:
			duration = BUILDUP_DURATION_EPIC;
			break;
		case RarityType.Legendary:
			duration = BUILDUP_DURATION_LEGENDARY;
			break;
		default:
			Log.Error(this, "Unknown rarity type " + rarity);
			break;
		}

		return duration;
	}

	void DespawnObject() {
		if (_currentObject != null) {

			// The level-up effect goes back to ObjectParent first, because despawning the model
			// would otherwise take the effect with it.
			if (CanLevelUpFX != null && ObjectParent != null) {
				LeanTween.cancel(CanLevelUpFX);
				CanLevelUpFX.SetActive(false);
				CanLevelUpFX.transform.SetParent(ObjectParent.transform);
			}

			LeanTween.cancel(_currentObject);
			AssetLoader.Despawn(gameObject, _currentObject.gameObject);
			_currentObject = null;
		}
	}

	/// <summary>
	/// Swaps the old chest for a new one: the old chest is despawned and InitChest draws new
	/// rewards and spawns the next prefab. Nothing happens if no chest is on screen.
	/// </summary>
	void InitNextChest() {

		if (_currentChest != null) {
			AssetLoader.Despawn(gameObject, _currentChest.gameObject);
			_currentChest = null;
			InitChest();
		}
	}

	void PlayNextChestAnimation() {

		DespawnObject();

		if (AnimController != null) {
			AnimController.Play(_nextAnim);
		}

		if (ChestRemainingLabel != null) {
			ChestRemainingLabel.gameObject.SetActive(false);
		}

		if (CardRemainingObject != null) {
			CardRemainingObject.SetActive(false);	
		}

		if (CardObject != null) {
			CardObject.SetActive(false);
		}

		if (ProgressObject != null) {
			ProgressObject.SetActive(false);
		}

		if (UpgradeAvailable != null) {
			UpgradeAvailable.SetActive(false);
		}

		if (CardTitle != null) {
			CardTitle.text = string.Empty;
		}

		if (_currentObjectIdleEffect != null) {
			Destroy(_currentObjectIdleEffect.gameObject);
		}
		// The swap waits _nextChestAnimLength seconds, while the menu plays its next-chest
		// animation over the cleared screen.
		Util.Invoke(this, InitNextChest, _nextChestAnimLength);
	}

	/// <summary>
	/// Draws the animal's rank progress. PlayerState's count is treated as already including every
	/// card from this chest, so the bar starts without this card and without later cards of the
	/// same animal, then fills up to include this card. For 18 owned cards, 5 from this card, 3
	/// later and a threshold of 20, it starts at 10 / 20 and rises to 15 / 20, and the upgrade
	/// badge appears only once the total reaches 20.
	/// </summary>
	void ShowAnimalProgress(string animal, int newCount, int cardIndex) {

		if (string.IsNullOrEmpty(animal) == false) {

			int animalRank = PlayerState.GetAnimalRank(animal);
			int cardCount = PlayerState.GetAnimalCardCount(animal);
			int maxRank = AnimalConfig.instance.GetAnimalMaxRank(animal);

			int futureCardCount = 0;

			// find all animal cards that occur after this one in the chest
			// we only care about those cards of the same animal type
			_nextCardCost = 0;
			// The scan starts just after cardIndex, so only cards revealed later count as future
			// cards.
			if (_cards != null && cardIndex + 1 < _cards.Count) {
				for (int i = cardIndex + 1; i < _cards.Count; i++) {
					if (_cards[i] != null) {
						AnimalCardItem altCard = (_cards[i].Item as AnimalCardItem);
						if (altCard != null) {
							if (altCard.AnimalId.Equals(animal)) {
								futureCardCount += altCard.Amount;
							}
						}
					}
				}
			}

			// Find out how many cards it needs for the next animal level
			if (animalRank > 0) {
				// The threshold for rank r is entry r - 1. _nextCardCost stays 0 at rank 0, past
				// the end of the table or at max rank, which selects the plain-count display
				// below.
				if (GameConfig.instance.AnimalLevel.LevelThresholds != null) {						
					if (animalRank <= GameConfig.instance.AnimalLevel.LevelThresholds.Length) {
						if (animalRank < maxRank) {
							_nextCardCost = GameConfig.instance.AnimalLevel.LevelThresholds[animalRank - 1];
						}
					}
				}
			}

			if (ProgressObject != null && AnimalProgressBar != null && AnimalProgressLabel != null && UpgradeAvailable != null && CanLevelUpFX != null) {

				if (_nextCardCost > 0) {

					// For the example above, (18 - 5 - 3) / 20 = 0.5.
					AnimalProgressBar.fillAmount = (float)(cardCount - newCount - futureCardCount) / (float)_nextCardCost;
					AnimalProgressLabel.text = (cardCount - newCount - futureCardCount) + " / " + _nextCardCost;

					// When the animal is new on screen, the panel pops in after 0.5 s, then the
					// bar and label count up over 0.5 s, and the badge and level-up effect show
					// only if the threshold is reached.
					if (_sameAnimal == false) {

						UpgradeAvailable.SetActive(false);
						UpgradeAvailable.transform.localScale = Vector3.zero;
						CanLevelUpFX.SetActive(false);

						ProgressObject.transform.localScale = Vector3.zero;
						ProgressObject.SetActive(true);
						LeanTween.scale(ProgressObject, Vector3.one * 0.3f, 0.5f).setDelay(0.5f).setEase(LeanTweenType.easeOutElastic).setOnComplete(() => {
							LeanTween.value(AnimalProgressBar.gameObject, AnimalProgressBar.fillAmount, (float)(cardCount - futureCardCount) / (float)_nextCardCost, 0.5f).setOnUpdate(ProgressCallback);
							LeanTween.value(AnimalProgressLabel.gameObject, (float)(cardCount - newCount - futureCardCount), (float)(cardCount - futureCardCount), 0.5f).setOnUpdate(ProgressLabelCallback).setOnComplete(() => {
								if (cardCount - futureCardCount >= _nextCardCost) {
									if (UpgradeAvailable != null) {
										UpgradeAvailable.SetActive(true);

										SoundManager.PlaySFX("upgrade_available", 0.5f);
									
										LeanTween.scale(UpgradeAvailable, Vector3.one * 0.8f, 0.5f).setDelay(0.5f).setEase(LeanTweenType.easeOutBack);
									}
									if (CanLevelUpFX != null) {
										CanLevelUpFX.SetActive(true);
									}
								}
							});
						});
					} else {

						// When the animal is the same as before, a badge that was already visible
						// comes back at once, and the panel pulses while the bar and label count
						// up after a 1 s delay.
						if (_wasUpgradeVisible == true) {
							UpgradeAvailable.SetActive(true);
							UpgradeAvailable.transform.localScale = Vector3.one * 0.8f;

							CanLevelUpFX.SetActive(true);
						}

						LeanTween.cancel(ProgressObject);
						ProgressObject.transform.localScale = Vector3.one * 0.3f;
						ProgressObject.SetActive(true);

						LeanTween.scale(ProgressObject, Vector3.one * 0.35f, 0.5f).setEase(LeanTweenType.easeOutQuad).setDelay(1).setOnComplete(() => {
							LeanTween.scale(ProgressObject, Vector3.one * 0.3f, BUILDUP_DURATION_COMMON).setEase(LeanTweenType.easeOutBack);
						});

						LeanTween.value(AnimalProgressBar.gameObject, AnimalProgressBar.fillAmount, (float)(cardCount - futureCardCount) / (float)_nextCardCost, 0.5f).setDelay(1).setOnUpdate(ProgressCallback);
						LeanTween.value(AnimalProgressLabel.gameObject, (float)(cardCount - newCount - futureCardCount), (float)(cardCount - futureCardCount), 0.5f).setDelay(1).setOnUpdate(ProgressLabelCallback).setOnComplete(() => {
							// The badge is animated in only when it was not already shown before
							// this card, and only if it is not already active.
							if (_wasUpgradeVisible == false) {
								if (cardCount - futureCardCount >= _nextCardCost) {
									if (UpgradeAvailable != null) {
										if (UpgradeAvailable.activeInHierarchy == false) {

											UpgradeAvailable.transform.localScale = Vector3.zero;
											UpgradeAvailable.SetActive(true);

											LeanTween.scale(UpgradeAvailable, Vector3.one * 0.8f, 0.5f).setDelay(0.5f).setEase(LeanTweenType.easeOutBack);	
										}
									}
									if (CanLevelUpFX != null) {
										if (CanLevelUpFX.activeInHierarchy == false) {
											CanLevelUpFX.SetActive(true);	
										}
									}
								}
							}
						});
					}
				} else {

					// At max rank, or when no threshold is set, the bar is shown full and the
					// label counts up a plain card count with no denominator.
					AnimalProgressBar.fillAmount = 1f;
					AnimalProgressLabel.text = (cardCount - newCount - futureCardCount).ToString();

					ProgressObject.transform.localScale = Vector3.zero;
					ProgressObject.SetActive(true);
					LeanTween.scale(ProgressObject, Vector3.one * 0.3f, 0.5f).setDelay(0.5f).setEase(LeanTweenType.easeOutElastic).setOnComplete(() => {					
						if (AnimalProgressLabel != null) {
							LeanTween.value(AnimalProgressLabel.gameObject, (float)(cardCount - newCount - futureCardCount), (float)(cardCount - futureCardCount), 0.5f).setOnUpdate(ProgressMaxRankLabelCallback);
						}
					});
				}
			}

			if (AnimalRankLabel != null) {
				AnimalRankLabel.text = animalRank.ToString();
			}
		}
	}

	/// <summary>
	/// Builds a card tile for each non-null card and plays the overview animation. The footer text,
	/// in order of priority, asks to open the remaining chests, shows the tutorial text at tutorial
	/// step 1, shows the hat text if a hat was won, or simply asks for a tap. The gate reopens
	/// after 0.6 s.
	/// </summary>
	void ShowOverview() {
		if (_cards != null && CardRow1 != null && CardRow2 != null && CardOverviewPrefab != null) {

			for (int i = 0; i < _cards.Count; i++) {

				Card card = _cards[i];

				if (card != null) {
					GameObject go = Instantiate(CardOverviewPrefab);
					if (go != null) {

						// The row is chosen by list index, so null entries still use up row 1
						// positions.
						if (i < 3) {
							go.transform.SetParent(CardRow1);
						} else {
							go.transform.SetParent(CardRow2);
						}

						Util.ResetTransformLocal(go);
						go.transform.localScale = Vector3.one;

						OverviewCardObject overCard = go.GetComponent<OverviewCardObject>();
						if (overCard != null) {
							overCard.Init(card);
						}
					}
				}
			}

			SoundManager.PlaySFX("rainbow_booster_end");

			DespawnObject();

			if (AnimController != null) {
				AnimController.Play(_overviewAnim, -1, 0);
			}

			if (ChestRemainingLabel != null) {

				if (ServiceManager.GachaService.HasChest == true) {
					ChestRemainingLabel.text = Localizer.Key("card_chest_remaining");
				} else if (PlayerState.GetCardTutorialStep() == 1) {
					ChestRemainingLabel.text = Localizer.Key("chest_tutorial_text");
				} else if (_gotHatThisChest == true) {
					ChestRemainingLabel.text = Localizer.Key("chest_hat_text");
				} else {
					ChestRemainingLabel.text = Localizer.Key("tap_continue");
				}

				ChestRemainingLabel.gameObject.SetActive(true);
			}

			if (CardRemainingObject != null) {
				CardRemainingObject.SetActive(false);
			}

			if (CardObject != null) {
				CardObject.SetActive(false);
			}

			if (ProgressObject != null) {
				ProgressObject.SetActive(false);
			}

			if (UpgradeAvailable != null) {
				UpgradeAvailable.SetActive(false);
			}

			if (CardTitle != null) {
				CardTitle.text = string.Empty;
			}

			if (_currentObjectIdleEffect != null) {
				Destroy(_currentObjectIdleEffect.gameObject);
			}

			LeanTween.delayedCall(gameObject, 0.6f, () => {
				_canClickToProceed = true;
			});
		}
	}

	void DismissOverview() {

		_showingOverview = false;

		if (CardOverviewPanel != null) {
			CardOverviewPanel.gameObject.SetActive(false);
		}

		if (CardRow1 != null) {
			// Unity's Destroy runs at the end of the frame, so children can be destroyed while
			// they are being enumerated.
			foreach (Transform t in CardRow1) {
				Destroy(t.gameObject);
			}
		}

		if (CardRow2 != null) {
			foreach (Transform t in CardRow2) {
				Destroy(t.gameObject);
			}
		}

		if (CardOverviewTitle != null) {
			CardOverviewTitle.SetActive(false);
		}

		if (ChestRemainingLabel != null) {
			ChestRemainingLabel.gameObject.SetActive(false);
		}
	}

	void ProgressCallback(float value) {
		if (AnimalProgressBar != null) {

			// Plays the tally sound on every tween update; SkipCardAnimations stops it.
			SoundManager.PlaySFX("tally_leaf");

			AnimalProgressBar.fillAmount = value;
		}
	}

	void ProgressLabelCallback(float value) {

		if (AnimalProgressLabel != null) {
			// The tweened value is rounded, so 12.6 shows as "13 / 20" for a threshold of 20.
			AnimalProgressLabel.text = Mathf.RoundToInt(value) + " / " + _nextCardCost;
		}
	}

	void ProgressMaxRankLabelCallback(float value) {
		if (AnimalProgressLabel != null) {
			AnimalProgressLabel.text = Mathf.RoundToInt(value).ToString();
		}
	}

	void OnDestroy() {

		// Stops this component's invokes and the tweens on every object it animates, then destroys
		// the effect instances it still holds.
		CancelInvoke();
		LeanTween.cancel(gameObject);

		if (CardRemainingLabel != null) {
			LeanTween.cancel(CardRemainingLabel.gameObject);
		}

		if (CardObject != null) {
			LeanTween.cancel(CardObject);
		}

		if (UpgradeAvailable != null) {
			LeanTween.cancel(UpgradeAvailable);
		}

		if (CanLevelUpFX != null) {
			LeanTween.cancel(CanLevelUpFX);
		}

		if (_currentObject != null) {
			LeanTween.cancel(_currentObject);
		}

		if (_currentChest != null) {
			LeanTween.cancel(_currentChest);
		}

		if (_chestAnim != null) {
			LeanTween.cancel(_chestAnim.gameObject);
		}

		if (ProgressObject != null) {
			LeanTween.cancel(ProgressObject);
		}

		if (AnimalProgressBar != null) {
			LeanTween.cancel(AnimalProgressBar.gameObject);
		}

		if (AnimalProgressLabel != null) {
			LeanTween.cancel(AnimalProgressLabel.gameObject);
		}

		if (_currentChestBuildupEffect != null) {
			Destroy(_currentChestBuildupEffect.gameObject);
		}

		if (_currentChestRevealEffect != null) {
			Destroy(_currentChestRevealEffect.gameObject);
		}

		if (_currentObjectIdleEffect != null) {
			Destroy(_currentObjectIdleEffect.gameObject);
		}

		if (_currentObjectRevealEffect != null) {
			Destroy(_currentObjectRevealEffect.gameObject);
		}
	}
}
