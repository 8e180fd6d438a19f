/*
 * Drives the hunger bubble and rank-up effect above one animal in the safari scene. `Init` stores
 * the animal, hunger and scenery data, sets the food sprite, and mirrors bubble and collider left
 * or right. It also attaches the rank-up particles, may start the card tutorial, and subscribes to
 * world events. Each `TICK` then calls `UpdateState`, where a pending rank-up (`_canRankUp`, set
 * by `CheckIfCanRankUp` and cleared by `AnimalRankedUp`) takes precedence over hunger. `AnimalFed`
 * spawns card tokens after a short delay, and each collected token rechecks the rank-up state.
 * `OnDestroy` cancels tweens and unregisters every event `Init` registered.
 */
using UnityEngine;

public class AnimalHungerController : MonoBehaviour
{
	public SpriteRenderer FoodSprite;
	
	public GameObject HungryParent;

	public GameObject HungryObject;
	
	public Transform CardSpawnPoint;
	
	public ParticleSystem FedFX;

	EffectController _rankUpParticles;

	public BoxCollider BubbleCollider;
	
	AnimalHunger _hungerData;
	
	AnimalController _animalData;
	
	SafariSceneryController _sceneryData;
	
	bool _canRankUp;

	/// <summary>
	/// +1 puts the bubble on the right, -1 on the left; kept so `ShowHungry` reapplies the same
	/// mirror.
	/// </summary>
	int _bubbleFlip = 1;
	
	const string _feedAnimName = "HungerFedAnim";
	
	const float _feedAnimInterval = 0.25f;

	const float _hungryObjectScale = 1.25f;

	/// <summary>
	/// Collider centre x before mirroring; with flip -1 the centre becomes x -0.8.
	/// </summary>
	const float _colliderCenterX = 0.8f;

	public void Init( AnimalController data, AnimalHunger hungerData, SafariSceneryController sceneryData, AnimalData.HungerBubblePosition bubblePos)
	{
		_hungerData = hungerData;
		_animalData = data;
		_sceneryData = sceneryData;
		
		// Everything below needs both objects; without them no events are registered, no particles
		// exist, and the bubble is never updated.
		if( _animalData != null && _hungerData != null )
		{
			if (FoodSprite != null)
			{
				string fileName = _hungerData.GetFoodSprite();
				if (!string.IsNullOrEmpty(fileName))
				{
					FoodSprite.sprite = GameResourceManager.instance.LoadSprite(fileName);
				}
			}

			int flip = 1;

			switch (bubblePos)
			{
				// Hackiness because default for unit tests wasn't getting set from CritterController at the same time.
				case AnimalData.HungerBubblePosition.Auto:
					// Auto mode chooses from world x: an animal at x 0 or to the left gets the
					// bubble on the left.
					Vector3 pos = transform.position;
					if (pos.x <= 0)
						flip = -1;

					break;
				case AnimalData.HungerBubblePosition.Left:
					flip = -1;
					break;
				case AnimalData.HungerBubblePosition.Right:
					flip = 1;
					break;
				default:
					flip = 1;
					break;
			}

			_bubbleFlip = flip;

			if (HungryParent != null)
			{
				// flip the scale and local position

				HungryParent.transform.localScale = new Vector3(_hungryObjectScale * flip, _hungryObjectScale, _hungryObjectScale);
			}

			// also flip the collider

			if (BubbleCollider != null)
			{
				BubbleCollider.center = new Vector3(_colliderCenterX * flip, 0.5f, -1f);
			}

			if (HungryObject != null)
			{
				// The bubble starts hidden; the `OnTick` call at the end of `Init` decides whether
				// to show it.
				HungryObject.SetActive(false);
			}
				
			_rankUpParticles = ParticleManager.instance.CreateEffect(ParticleManager.instance.AnimalRankupReadyEffect);
			if (_rankUpParticles != null)
			{
				_rankUpParticles.transform.SetParent(transform);
				_rankUpParticles.transform.localPosition = Vector3.zero;
			}

			// Must follow particle creation, because `CheckIfCanRankUp` does nothing while
			// `_rankUpParticles` is null, which leaves `_canRankUp` false.
			CheckIfCanRankUp();
			if (_canRankUp && PlayerState.GetCardTutorialStep() == 1)
			{
				// Only play the tutorial if the arrow isn't already present.
				if (MenuManager.GetMenu("AnimalLevelTutorialArrow") == null)
				{
					TutorialManager.instance.PlayTutorial("CardIntro-4", false, true);
					
					WorldEventManager.TriggerEvent(WorldEventType.GAME_LOOP_POPUP_OPEN);
					
					UnityEngine.GameObject menu = MenuManager.PushMenu("AnimalLevelTutorialArrow", singleton: true);
					if(menu != null)
					{
						// The arrow becomes a child of this object and is reset to a local origin,
						// so it sits on this animal.
						menu.transform.SetParent( this.transform );
						Util.ResetTransformLocal(menu);
					}
				}
			}

			WorldEventManager.RegisterForEvent(WorldEventType.ANIMAL_RANKED_UP, AnimalRankedUp);
			WorldEventManager.RegisterForEvent(WorldEventType.ANIMAL_TOKEN_COLLECTED, TokenCollected);
			WorldEventManager.RegisterForEvent(WorldEventType.TICK, OnTick);
			WorldEventManager.RegisterForEvent(WorldEventType.GAME_LOOP_POPUP_OPEN, hide);
			WorldEventManager.RegisterForEvent(WorldEventType.GAME_LOOP_POPUP_CLOSED, show);

			// Applies the bubble state at once instead of waiting for the first `TICK`.
			OnTick(null);
		}
	}

	private void OnTick(object param = null)
	{
		UpdateState();

		if (_rankUpParticles != null)
		{
			// keep it flat and facing forward
			_rankUpParticles.transform.rotation = Quaternion.identity;
		}
	}
	
	private void UpdateState()
	{
		// Three cases follow. With a rank-up ready, the bubble is hidden and not clickable; in
		// `SAFARIFAVORITE` it follows `IsHungry`; in any other state it is hidden. The poof plays
		// only when a visible bubble is being hidden.
		if (_hungerData != null && HungryObject != null && BubbleCollider != null)
		{
			if (_canRankUp)
			{
				// disable collider
				BubbleCollider.enabled = false;

				if (HungryObject.activeSelf)
				{
					HungryObject.SetActive(false);
					CreateHungryPoofEffect();
				}
			}
			else if (GameManager.State == GameState.SAFARIFAVORITE)
			{
				bool hungry = _hungerData.IsHungry;

				// This tests `activeInHierarchy`, so `ANIMAL_HUNGRY` also fires while the bubble
				// is inactive because `HungryParent` was hidden.
				if (!HungryObject.activeInHierarchy)
				{
					if (hungry)
					{
						WorldEventManager.TriggerEvent(WorldEventType.ANIMAL_HUNGRY, _hungerData.AnimalName);
					}
				}
				
				BubbleCollider.enabled = hungry;
				
				// Poof only on the transition from shown to not hungry.
				if (HungryObject.activeSelf && !hungry)
					CreateHungryPoofEffect();
				
				HungryObject.SetActive(hungry);
			}
			else
			{
				// disable collider
				BubbleCollider.enabled = false;

				if (HungryObject.activeSelf)
				{
					HungryObject.SetActive(false);
					CreateHungryPoofEffect();
				}
			}
		}
	}
	
	private void CreateHungryPoofEffect()
	{
		if(ParticleManager.instance != null && HungryObject != null)
		{
			ParticleManager.instance.CreateEffect(ParticleManager.instance.HungryChatBubblePoofEffect, HungryObject.transform.position);
		}
	}
	
	public void AnimalFed()
	{
		UpdateState();
		// The tween is tied to this gameObject, so `OnDestroy`'s cancel also drops a token spawn
		// that has not run yet.
		LeanTween.delayedCall(this.gameObject, _feedAnimInterval, () => 
		              {
			              DetermineTokens();
		              });
	}
	
	private void TokenCollected(object param = null)
	{
		// `param` must be a string name or null; any other type makes this cast throw.
		string animalName = (string)param;
		if (_animalData != null && !string.IsNullOrEmpty(animalName) && _hungerData != null)
		{
			if (_hungerData.AnimalName.Equals(animalName))
			{
				SoundManager.PlaySFX( "animal_feeding_collect" );

				CheckIfCanRankUp();
			}
		}
	}
	
	private void CheckIfCanRankUp()
	{
		if (_rankUpParticles != null)
		{
			// `_canRankUp` is only refreshed while the particle effect exists.
			bool canRankUp = _animalData.CanRankUp();
			
			_rankUpParticles.gameObject.SetActive(canRankUp);
			_canRankUp = canRankUp;
		}
	}
	
	private void AnimalRankedUp(object param = null)
	{
		string animalName = (string)param;
		if (!string.IsNullOrEmpty(animalName) && _hungerData != null)
		{
			if (animalName.Equals(_hungerData.AnimalName))
			{
				if (_rankUpParticles != null)
				{
					_rankUpParticles.gameObject.SetActive(false);
				}

				if (PlayerState.GetCardTutorialStep() == 1)
				{
					if (TutorialManager.IsPlayingTutorial())
					{
						TutorialManager.instance.EndCurrentTutorial(true);
					}

					// Ranking up during card tutorial step 1 ends the tutorial, removes the arrow
					// after `_feedAnimInterval`, and advances the step.
					MenuManager.PopMenu("AnimalLevelTutorialArrow", _feedAnimInterval);

					PlayerState.ProgressCardTutorial(1);
				}
				
				// Cleared directly so the following `UpdateState` can show the hunger bubble
				// again.
				_canRankUp = false;
				
				UpdateState();
			}
		}
	}

	private void hide(object param = null)
	{
		ShowHungry(false);
	}

	private void show(object param = null)
	{
		ShowHungry(true);
	}

	public void ShowHungry(bool show = true)
	{
		if ( HungryParent != null )
		{
			if( show )
			{
				// Re-showing uses the mirror worked out in Init, matching the collider.
				int flip = _bubbleFlip;

				HungryParent.transform.localScale = Vector3.zero;
				// Pops in from zero to the mirrored size over 0.15s; hiding just deactivates
				// without a tween.
				LeanTween.scale(HungryParent, new Vector3((_hungryObjectScale * flip), _hungryObjectScale, _hungryObjectScale), 0.15f);
			}
			
			HungryParent.SetActive( show );
		}
	}


	public void Remove()
	{
		if (this != null)
		{
			Destroy( this.gameObject );
		}
	}
	
	private void DetermineTokens()
	{

		if( _animalData != null && _hungerData != null && CardSpawnPoint != null )
		{
			int animalCardsToGive = 0;
			switch( _animalData.GetAnimalRarity() )
			{
			case RarityType.Common:
				 // Integer `Random.Range` excludes its maximum, so +1 makes the configured maximum
				 // reachable: min 2, max 4 yields 2, 3 or 4. An unlisted rarity gives one card.
				 animalCardsToGive =  UnityEngine.Random.Range( GameConfig.instance.AnimalLevel.CommonMinimum, GameConfig.instance.AnimalLevel.CommonMaximum + 1);
				break;
			case RarityType.Uncommon:
				 animalCardsToGive =  UnityEngine.Random.Range( GameConfig.instance.AnimalLevel.UncommonMinimum, GameConfig.instance.AnimalLevel.UncommonMaximum + 1);
				break;
			case RarityType.Rare:
				 animalCardsToGive =  UnityEngine.Random.Range( GameConfig.instance.AnimalLevel.RareMinimum, GameConfig.instance.AnimalLevel.RareMaximum + 1);
				break;
			case RarityType.Legendary:
				 animalCardsToGive =  UnityEngine.Random.Range( GameConfig.instance.AnimalLevel.LegendaryMinimum, GameConfig.instance.AnimalLevel.LegendaryMaximum + 1);
				break;
			default:
                animalCardsToGive = 1;
				break;
			}

			// do conversion to small/big coins

			int smallTokens = 0;
			int bigTokens = 0;
			if (animalCardsToGive > 1)
			{
				// One big token worth 5 is made for each full five cards, and the remainder
				// becomes small tokens. For example, 12 cards give 2 big and 2 small tokens,
				// totalling 12, while 0 cards spawn nothing.
				bigTokens = Mathf.FloorToInt(animalCardsToGive / 5f);
			}

			smallTokens = animalCardsToGive - bigTokens * 5;

			// spawn small tokens first

			float delayAmount = 0.1f;

			// Spawns are staggered by 0.1s, small tokens first; for 12 cards the small ones start
			// at 0.1 and 0.2 and the big ones at 0.3 and 0.4.
			for (int i = 0; i < smallTokens; i++)
			{
				SpawnToken(delayAmount, 1);
				delayAmount += 0.1f;
			}

			for (int i = 0; i < bigTokens; i++)
			{
				SpawnToken(delayAmount, 5);
				delayAmount += 0.1f;
			}
		}
	}

	private void SpawnToken(float delay, int worthAmount = 1)
	{
		GameObject CardPrefab = Resources.Load("Prefabs/AnimalCardToken") as GameObject;
		if( CardPrefab != null )
		{
			GameObject CardTokenObj = Instantiate(CardPrefab) as GameObject;
			if (CardTokenObj != null)
			{
				// Parented to this object's grandparent, so this object must have a parent.
				CardTokenObj.transform.SetParent(transform.parent.transform.parent);
				CardTokenObj.transform.localScale = Vector3.zero;
				
				if (_sceneryData != null)
				{
					// offset x position to middle and then a little above the animal
					
					CardTokenObj.transform.position = new Vector3(_sceneryData.transform.position.x, _sceneryData.transform.position.y + 1f, _sceneryData.transform.position.z);
				}
				else
				{
					CardTokenObj.transform.position = CardSpawnPoint.position;
				}
				
				AnimalTokenController tokenController = CardTokenObj.GetComponent<AnimalTokenController>();
				if (tokenController != null)
				{
					tokenController.Init(_animalData, _sceneryData, _hungerData.AnimalName, delay, worthAmount);
				}
			}
		}
	}
	
	public void OnTouchDown()
	{
		if (_animalData != null)
			_animalData.OnTouchDown();
	}
	
	private void OnTouchDown_NonInteractive()
	{
		OnTouchDown();
	}
	
	private void OnDestroy()
	{
		LeanTween.cancel(gameObject);

		WorldEventManager.UnRegisterForEvent(WorldEventType.ANIMAL_RANKED_UP, AnimalRankedUp);
		WorldEventManager.UnRegisterForEvent(WorldEventType.ANIMAL_TOKEN_COLLECTED, TokenCollected);
		WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, OnTick);
		WorldEventManager.UnRegisterForEvent(WorldEventType.GAME_LOOP_POPUP_OPEN, hide);
		WorldEventManager.UnRegisterForEvent(WorldEventType.GAME_LOOP_POPUP_CLOSED, show);

		if (HungryObject != null)
		{
			LeanTween.cancel(HungryObject);
		}

		if (HungryParent != null)
		{
			LeanTween.cancel(HungryParent);
		}
	}
}
