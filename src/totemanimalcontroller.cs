/*
 * Drives one leaderboard slot. It places the slot by rank, fills in the name, rank, score and
 * medal visuals, and renders a 3D animal into a RawImage through its own camera and render
 * texture, but only while the slot is near the visible part of the scroll panel. Init must run
 * first: it stores the panel, the player data and a placeholder RectTransform that later movement
 * is measured against. For the local player, InitLocalPosition, MoveFakeLocalUp and
 * MoveLocalUpToPosition animate the slot climbing from last place to its rank, while
 * UpdatePosition tweens other slots to the placeholder. OnDestroy frees the render texture and
 * cancels tweens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TotemAnimalController : MonoBehaviour
{
	// this is the  jointed area set initially and can be changed at end of scroll
	public RectTransform ThisRect;

	// these can be changed out for different dispplays (profile pic for leaderboards or regular portrait for themed totems)
	public ImageUpdater ProfilePicture;
	public Text RankLabel;
	public NameFieldDetection NameLabel;
	public Text ScoreLabel;

	// medal images
	public GameObject GoldMedal;
	public GameObject SilverMedal;
	public GameObject BronzeMedal;
	 
	public Image ScoreBacker;

	// backgorunds that change if this slot is the local profile or one of the friends
	public GameObject FriendBG;
	public GameObject LocalBG;

	// asset display
	public Transform AnimalLocator;
	public RawImage AnimalImage;
	public Camera AnimalCam;

	// set at init
	private AnimalData _animalData;
	private SocialFriend _player;
	private PlayerData _playerData;
	private RectTransform _fakeObject;
	private float _originalYPos;

	// animal render handling
	private GameObject _animalObj;
	private AnimalController _animalController;
	private RenderTexture _renderAnimalTexture;

	/// <summary>
	/// LocalRankIndex is the local slot's zero-based final rank. CurrentRankIndex is the
	/// placeholder's current sibling index: it starts at the last entry and MoveFakeLocalUp lowers
	/// it.
	/// </summary>
	[HideInInspector] public int LocalRankIndex;
	[HideInInspector] public int CurrentRankIndex;
	private int _totalEntries;
	/// <summary>
	/// Set for friend slots ranked at or below the local player. With a new high score such a slot
	/// shows one rank higher until the local slot has passed it.
	/// </summary>
	private bool _isBelowLocalPlayer;
	private int _nonLocalRank;

	/// <summary>
	/// Each rank is 48 units tall, so rank 1 sits at y 0 and rank 3 at y -96.
	/// </summary>
	private const float _elementHeight = 48f;
	private bool isLocal;

	private RectTransform _panel;

	private bool _isAnimalLoading;
	private bool _isAnimalLoaded;
	private Texture _preLoadImage;

	private const float ViewHeight = 170f;

	/// <summary>
	/// data must not be null, since CreatureData is read without a check. fakeObj may be null, but
	/// then UpdatePosition and the local movement tweens do nothing.
	/// </summary>
	public void Init(RectTransform scrollPanel, int rank, int score, SocialFriend player, PlayerData data, int totalEntries, GameObject fakeObj, int localPlayerRank, bool isNewHigh)
	{
		_player = player;
		_playerData = data;
		_totalEntries = totalEntries;
		_panel = scrollPanel;

		ScaleCamSize();

		if (AnimalCam != null)
		{
			AnimalCam.enabled = false;
		}

		if (AnimalImage != null)
		{
			// Keeps the placeholder texture so UnloadAnimal can put it back when the render
			// texture is freed.
			_preLoadImage = AnimalImage.texture;
		}

		if (fakeObj != null)
		{
			_fakeObject = fakeObj.GetComponent<RectTransform>();
		}

		if (!String.IsNullOrEmpty(_playerData.CreatureData))
		{
			_animalData = AnimalConfig.instance.GetAnimal(_playerData.CreatureData);
		}
		
		if (ProfilePicture != null)
		{
			if (_player != null && _player.ImageLoader != null)
			{
				ProfilePicture.SetImageFromLoader(_player.ImageLoader);
			}
			else {
				ProfilePicture.gameObject.SetActive(false);
			}
		}

		if (ThisRect != null) 
		{
			// Stored as the slot's home position; MoveLocalUpToPosition tweens back to it.
			ThisRect.anchoredPosition = new Vector2(0f, (rank - 1) * -_elementHeight);
			_originalYPos = ThisRect.anchoredPosition.y;
		}

		if (NameLabel != null)
		{
			// The local entry is recognised only by PlayerId "local". Its current index starts at
			// the last entry because the local slot climbs from the bottom.
			if (_playerData != null && _playerData.PlayerId == "local")
			{
				isLocal = true;

				LocalRankIndex = rank - 1;
				CurrentRankIndex = _totalEntries - 1;

				NameLabel.Label.text = Localizer.Key("you");
				NameLabel.Label.color = new Color(0.192f, 0.231f, 0.639f);
			}
			else 
			{
				if (_player != null)
				{
					string friendDisplayName = string.Empty;
					// Shows only the first word of the name. Empty entries are removed, so "  Ann
					// Lee" gives "Ann". A name of only spaces gives no words, and the full name is
					// used instead.
					string[] words = _player.Name.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
					if (words != null && words.Length > 0 && words[0] != null)
					{
						friendDisplayName = words[0];
					}
					else 
					{
						friendDisplayName = _player.Name;
					}

					NameLabel.Label.text = friendDisplayName;
					NameLabel.TextUpdated();
				}

				_nonLocalRank = rank;
				// A localPlayerRank of 0 or less means there is no local rank, so no friend counts
				// as below. Example: local rank 2 and friend rank 2 gives true, so with a new high
				// the friend first shows 1.
				_isBelowLocalPlayer = rank >= localPlayerRank && localPlayerRank > 0;
			}
		}

		if (LocalBG != null && FriendBG != null)
		{
			LocalBG.SetActive(isLocal);
			FriendBG.SetActive(!isLocal);
		}
		
		if (RankLabel != null)
		{
			if (isLocal)
			{
				if (isNewHigh)
				{
					// With a new high score the local slot starts by showing last place
					// (totalEntries), which MoveLocalUpToPosition then counts down.
					RankLabel.text = _totalEntries.ToString();
				}
				else 
				{
					RankLabel.text = rank.ToString();
				}
			}
			else 
			{
				if (_isBelowLocalPlayer && isNewHigh)
				{
					// The friend is shown one place higher until the local player overtakes it.
					// UpdatePosition restores _nonLocalRank halfway through its tween.
					RankLabel.text = (rank - 1).ToString();
					UpdateRankVisuals(rank - 1);
				}
				else 
				{
					RankLabel.text = rank.ToString();
					UpdateRankVisuals(rank);
				}
			}

		}

		if (ScoreLabel != null)
		{
			ScoreLabel.text = score.ToString();

			if (isLocal)
			{
				ScoreLabel.color = new Color(0.192f, 0.231f, 0.639f);
			}

			if (ScoreBacker != null)
			{
				// The backer is 10 units wide per character, so a score of 12345 gives a 50 by 15
				// backer.
				ScoreBacker.rectTransform.sizeDelta = new Vector2(ScoreLabel.text.Length * 10f,15f);
			}
		}

		if (AnimalLocator != null)
		{
			// Tilts the animal 7 degrees and gives it a random yaw between 140 and 210 degrees, at
			// 20 times scale.
			AnimalLocator.localRotation = Quaternion.Euler(new Vector3(7f, UnityEngine.Random.Range(140f,210f), 0f));
			AnimalLocator.localScale = Vector3.one * 20f;
		}
	}
	
	void Update()
	{
		if (_panel != null && ThisRect != null)
		{
			// get real world position (with searching parents and their parents for offsets!)
			float realYPos = -(_panel.anchoredPosition.y + ThisRect.anchoredPosition.y);

			// set bounds for detection
			float minBound = 0f;
			float maxBound = ViewHeight;
			float sizeBound = ThisRect.sizeDelta.y;
			// The load window reaches 1.5 slot heights past both edges of 0..170. For a 48-tall
			// slot, the animal stays loaded from -72 to 242.
			float loadMinBound = minBound - sizeBound * 1.5f;
			float loadMaxBound = maxBound + sizeBound * 1.5f;

			if (realYPos >= loadMinBound && realYPos <= loadMaxBound)
			{
				// These run every frame, but their loading and loaded flags make them do nothing
				// once they are already in the matching state.
				LoadAnimal();
			}
			else 
			{
				UnloadAnimal();
			}
		}

	}

	private void ScaleCamSize()
	{
		if (AnimalCam != null)
		{
			float newSize = 1.25f;
			AnimalCam.orthographicSize = newSize;
			// A negative near plane lets the orthographic camera also draw geometry slightly
			// behind its own position.
			AnimalCam.nearClipPlane = -1f;
			AnimalCam.farClipPlane = 8f;
		}
	}

	public void UpdateItemLayerOrder()
	{
		if (ThisRect != null)
		{
			Canvas parentCanvas = ThisRect.gameObject.GetComponentInParent<Canvas>();
			if (parentCanvas != null)
			{
				int parentSortingOrder = parentCanvas.sortingOrder;
				
				// PFX
				ParticleSystemRenderer[] goldPFXList = GoldMedal.GetComponentsInChildren<ParticleSystemRenderer>();
				if (goldPFXList != null)
				{
					foreach (ParticleSystemRenderer pfx in goldPFXList)
					{
						// Adds the parent canvas order to each gold-medal particle renderer's own
						// order, so the particles sort relative to the canvas.
						pfx.sortingOrder = parentSortingOrder + (int)pfx.sortingOrder;
					}
				}

			}
		}
	}

	public void UpdateRankVisuals(int rank)
	{
		// Only ranks up to 4 reset the visuals. Rank 4 hides every medal and the backer, and ranks
		// above 4 leave the visuals as they were.
		if (rank <= 4 && GoldMedal != null && SilverMedal != null && BronzeMedal != null && ScoreBacker != null)
		{
			GoldMedal.SetActive(false);
			SilverMedal.SetActive(false);
			BronzeMedal.SetActive(false);
			ScoreBacker.gameObject.SetActive(false);

			// The local slot also plays its animal's celebration, if the animal is loaded, and
			// raises the particle sorting order.
			if (isLocal)
			{
				if (_animalController != null)
				{
					_animalController.PlayCardCelebration();
				}

				switch(rank)
				{					
					case 1:
						// Gold keeps the backer's current colour; silver and bronze tint it.
						GoldMedal.SetActive(true);
						ScoreBacker.gameObject.SetActive(true);
						UpdateItemLayerOrder();
					break;
					
					case 2:
						SilverMedal.SetActive(true);
						ScoreBacker.color = new Color(0.867f, 0.917f, 0.949f);
						ScoreBacker.gameObject.SetActive(true);
						UpdateItemLayerOrder();
					break;
					
					case 3:
						BronzeMedal.SetActive(true);
						ScoreBacker.color = new Color(0.984f, 0.925f, 0.827f);
						ScoreBacker.gameObject.SetActive(true);
						UpdateItemLayerOrder();
					break;
				}
			}
			else 
			{
				switch(rank)
				{					
					case 1:
						GoldMedal.SetActive(true);
						ScoreBacker.gameObject.SetActive(true);
					break;
					
					case 2:
						SilverMedal.SetActive(true);
						ScoreBacker.color = new Color(0.867f, 0.917f, 0.949f);
						ScoreBacker.gameObject.SetActive(true);
					break;
					
					case 3:
						BronzeMedal.SetActive(true);
						ScoreBacker.color = new Color(0.984f, 0.925f, 0.827f);
						ScoreBacker.gameObject.SetActive(true);
					break;
				}

			}


		}
	}

	private void LoadAnimal()
	{
		// Spawns only when the slot is neither loading nor loaded and has animal data with a
		// prefab name.
		if (!_isAnimalLoading && !_isAnimalLoaded && AnimalImage != null && AnimalCam != null && _animalData != null && !String.IsNullOrEmpty(_animalData.PrefabName))
		{
			_isAnimalLoading = true;
			// AnimalLoaded receives the spawned object. _isAnimalLoading stays true until it runs,
			// which blocks duplicate spawns.
			AssetLoader.Spawn<WorldAnimalLoader>(gameObject, _animalData.PrefabName, AnimalLoaded);
		}

	}

	private void UnloadAnimal()
	{
		if (_isAnimalLoaded && AnimalCam != null)
		{
			AnimalCam.enabled = false;
			AnimalCam.targetTexture = null;

			if (AnimalImage != null)
			{
				AnimalImage.texture = _preLoadImage;
			}

			// The camera is detached from the texture above before the texture is freed and the
			// animal despawned.
			Util.FreeRenderTexture(ref _renderAnimalTexture);

			AssetLoader.Despawn(gameObject, _animalObj);
			_animalObj = null;
			_isAnimalLoaded = false;
		}

	}

	private void AnimalLoaded(GameObject animal)
	{
		if (animal != null && AnimalCam != null && AnimalImage != null && _playerData != null && AnimalLocator != null)
		{
			
			_isAnimalLoaded = true;
			_isAnimalLoading = false;

			// The render texture is 256 pixels square, or 128 when the quality setting asks for
			// half-size render textures.
			int quality = 256;
			if (QualityConfig.Current.HalfRenderTextures)
			{
				quality = 128;
			}

			_renderAnimalTexture = Util.NewRenderTexture(quality, quality, true);
			AnimalImage.texture = _renderAnimalTexture;

			// set target and nable camera just when animal is loaded
			AnimalCam.targetTexture = _renderAnimalTexture;
			AnimalCam.enabled = true;
			
			_animalObj = animal;

			animal.transform.SetParent(AnimalLocator);
			Util.ResetTransformLocal(animal);

			// Puts the whole animal hierarchy on the UIRenderToTexture layer.
			Util.SetLayerAll(animal, LayerMask.NameToLayer("UIRenderToTexture"));

			_animalController = animal.GetComponent<AnimalController>();
			if (_animalController != null)
			{
				_animalController.SetOrthographicMaterials();
				_animalController.SetIdleRandomized(true);

				// The local animal takes its hat and special prop from PlayerState, while friends
				// take theirs from PlayerData.
				if (_playerData.PlayerId == "local")
				{
					if (_animalData != null)
					{
						_animalController.UpdateAppearance(_animalData.Name, PlayerState.GetFavoriteHat(_animalData.Name), false, PlayerState.IsSpecialProp(_animalData.Name));
					}
				}
				else 
				{
					_animalController.UpdateAppearance(_playerData.CreatureData, _playerData.HatData, true, _playerData.SpecialProp);
				}
			}
		}

	}

	public void UpdatePosition(float animDuration, bool instant = false)
	{
		if (ThisRect != null && _fakeObject != null)
		{
			// The target is 20 units above the placeholder.
			float gotoYPos = _fakeObject.anchoredPosition.y + 20f;
			// This is true for any friend slot, and for the local slot only when instant is true.
			if (!isLocal || (isLocal && instant != false))
			{
				// Skips the move when the slot is already at the target or a tween is running on
				// the rect, so repeated calls do not stack tweens.
				if (ThisRect.anchoredPosition.y != gotoYPos && !LeanTween.isTweening(ThisRect.gameObject))
				{
					if (!isLocal && !instant && _isBelowLocalPlayer)
					{
						// Halfway through the move, a friend below the local player switches back
						// to its true rank and medal.
						LeanTween.delayedCall(gameObject, animDuration * 0.5f, () => 
						{
							if (RankLabel != null)
							{
								RankLabel.text = _nonLocalRank.ToString();
							}

							UpdateRankVisuals(_nonLocalRank);
						});
					}

					LeanTween.value(ThisRect.gameObject, ThisRect.anchoredPosition.y, gotoYPos, animDuration).setOnUpdate(LocalCallback).setEase(LeanTweenType.easeInOutQuart);
				}
			}
		}
	}

	public void InitLocalPosition()
	{
		if (ThisRect != null && _fakeObject != null)
		{
			// Both become the last sibling, so the local slot draws over the others; the
			// placeholder is then moved up by MoveFakeLocalUp.
			_fakeObject.SetAsLastSibling();
			ThisRect.SetAsLastSibling();
		}
	}

	public void MoveLocalUpToPosition(float addedDuration, int amountMoving)
	{		
		float duration = GameConfig.instance.UI.TotemMovementDuration + addedDuration;
		if (amountMoving <= 2)
		{
			// Climbs of two places or fewer take half as long: a 1.0 s configured time with no
			// added duration becomes 0.5 s.
			duration *= 0.5f;
		}
		
		if (ThisRect != null && _fakeObject != null)
		{
			EffectController magicDustEffect = null;

			LeanTween.scale(gameObject, Vector3.one * 1.1f, 0.2f).setEase(LeanTweenType.easeInOutQuad); 
			// Pops the slot out over 0.2 s, scaling it to 1.1 and moving it toward the viewer.
			// After a further 0.1 s a dust effect is attached 20 units below its centre.
			LeanTween.moveLocalZ(ThisRect.gameObject, -70f, 0.2f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() => 
			{
				LeanTween.delayedCall(gameObject, 0.1f, () => 
				{	
					Vector3 rayStartPos = transform.position;
					magicDustEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.TotemItemMagicDustEffect, rayStartPos);
					if (magicDustEffect != null)
					{
						magicDustEffect.transform.SetParent(ThisRect);
						Util.ResetTransformLocal(magicDustEffect.gameObject);
						magicDustEffect.transform.localPosition = Vector3.zero;
						magicDustEffect.transform.localPosition -= new Vector3(0f,20f,0f);
						magicDustEffect.transform.localScale = Vector3.one * 20f;
					}
				});
			});

			// Waits 0.2 s for the pop, then slides from just above the placeholder back to the
			// slot's home position.
			LeanTween.value(ThisRect.gameObject, _fakeObject.anchoredPosition.y + 20, _originalYPos, duration).setDelay(0.2f).setOnUpdate(LocalCallback).setEase(LeanTweenType.easeInOutQuart).setOnComplete(() => 
			{
				if (ThisRect != null)
				{									  
					if (magicDustEffect != null)
					{
						Destroy(magicDustEffect.gameObject);
					}
					
					EffectController destinationPuffEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.TotemItemMagicPuffEffect, new Vector3(0f, 0f,0f));
					if (destinationPuffEffect != null)
					{
						destinationPuffEffect.transform.SetParent(ThisRect);
						Util.ResetTransformLocal(destinationPuffEffect.gameObject);
					}

					LeanTween.moveLocalZ(ThisRect.gameObject, 0f, 0.3f);
					Vector3 startScale = transform.localScale;
					LeanTween.value(gameObject, 0f, 1f, 0.3f).setOnUpdate((float value) => 
					{			
						float animCurveSample = GameConfig.instance.UI.TotemSlamAnimationCurve.Evaluate(value);
						// Scale is 1 + (startScale − 1) × curve, so a curve value of 0 gives scale
						// 1 and a value of 1 keeps startScale.
						transform.localScale = Vector3.one + ((startScale - Vector3.one) * animCurveSample);
					}).setOnComplete(() => 
					{
						// The medal reveal effect plays only for final indices 0 to 2, which are
						// ranks 1 to 3.
						if (LocalRankIndex < 3)
						{
							EffectController medalRevealPFX = ParticleManager.instance.CreateEffect(ParticleManager.instance.TotemMedalRevealEffect, new Vector3(0f, 0f, 0f));
							if (medalRevealPFX != null && RankLabel != null)
							{
								medalRevealPFX.transform.SetParent(RankLabel.transform);
								Util.ResetTransformLocal(medalRevealPFX.gameObject);
							}
						}

						UpdateRankVisuals(LocalRankIndex + 1);
					});
				}
			});

		}

		if (RankLabel != null)
		{
			// Counts the rank label down alongside the move. With 10 entries and local index 2, it
			// rounds through 10 down to 3.
			LeanTween.value(RankLabel.gameObject, _totalEntries, LocalRankIndex + 1, duration).setDelay(0.2f).setEase(LeanTweenType.easeInOutQuad).setOnUpdate(RankCallback);
		}
	}

	public void MoveFakeLocalUp()
	{
		if (_fakeObject != null && CurrentRankIndex > 0 && CurrentRankIndex > LocalRankIndex)
		{
			// Moves the placeholder up one sibling at a time and never above the local slot's
			// final index.
			_fakeObject.SetSiblingIndex(CurrentRankIndex - 1);
			CurrentRankIndex--;
		}
	}

	private void LocalCallback(float value)
	{
		if (ThisRect != null)
		{
			ThisRect.anchoredPosition = new Vector2(0f, value);
		}
	}

	private void RankCallback(float value)
	{
		if (RankLabel != null)
		{
			RankLabel.text = Mathf.RoundToInt(value).ToString();
		}
	}

	void OnDestroy()
	{
		// Frees the render texture and cancels tweens on every object that had them, so no
		// callback runs after this component is gone.
		UnloadAnimal();

		if (ThisRect != null)
		{
			LeanTween.cancel(ThisRect.gameObject);
		}

		if (RankLabel != null)
		{
			LeanTween.cancel(RankLabel.gameObject);
		}

		LeanTween.cancel(gameObject);
	}
}
