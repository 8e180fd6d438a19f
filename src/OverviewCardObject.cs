/*
 * Fills one overview slot from a Card, choosing among three layouts by item type. Hat and animal
 * items hide the card art, load a 3D model asynchronously and show a single label. Any other item
 * is drawn as a flat card with a rarity backer, count and icon. Each layout attaches a
 * rarity-dependent idle particle effect under this object. Spawn callbacks parent the loaded model
 * and keep it in _currentObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverviewCardObject : MonoBehaviour
{
	public Text RarityLabel;

	public Text CountLabel;

	public Image CardIcon;

	public Image CardIconNonOverlay;

	public Image CardBacker;

	public Transform AnimalParent;

	public Transform HatParent;

	public Text HatRarityLabel;

    private Card _thisCard;

	private GameObject _currentObject;

	private EffectController _idleEffect;

	/// <summary>
	/// A null card leaves every element as it is. Hat and animal layouts hide the backer, rarity
	/// label, count label and both icons (the icons only when both are assigned) and show
	/// HatRarityLabel instead.
	/// </summary>
	public void Init(Card card)
    {
        _thisCard = card;

        if (_thisCard != null)
        {
			if (_thisCard.Item is HatItem)
			{
				SpawnHat(_thisCard.Item.Type);

				if (CardBacker != null)
				{
					CardBacker.gameObject.SetActive(false);
				}

				if (RarityLabel != null)
				{
					RarityLabel.gameObject.SetActive(false);
				}

				if (CountLabel != null)
				{
					CountLabel.gameObject.SetActive(false);
				}

				if (CardIcon != null && CardIconNonOverlay != null)
				{
					CardIcon.gameObject.SetActive(false);
					CardIconNonOverlay.gameObject.SetActive(false);
				}

				if (HatRarityLabel != null)
				{
					// The enum name is lowercased into a localization key; for example Rare
					// becomes the key "rare".
					string loc_name = "" + card.Rarity;

					if (!string.IsNullOrEmpty(loc_name))
					{
						HatRarityLabel.text = Localizer.Key(loc_name.ToLower());
					}

					HatRarityLabel.gameObject.SetActive(true);
				}

				CreateHatIdleEffect();
			}
			else if (_thisCard.Item is AnimalItem)
			{
				SpawnAnimal(_thisCard.Item.Type);

				if (CardBacker != null)
				{
					CardBacker.gameObject.SetActive(false);
				}

				if (RarityLabel != null)
				{
					RarityLabel.gameObject.SetActive(false);
				}

				if (CountLabel != null)
				{
					CountLabel.gameObject.SetActive(false);
				}

				if (CardIcon != null && CardIconNonOverlay != null)
				{
					CardIcon.gameObject.SetActive(false);
					CardIconNonOverlay.gameObject.SetActive(false);
				}

				if (HatRarityLabel != null)
				{
					// For animals the label shows the item's own localized text instead of a
					// rarity.
					HatRarityLabel.text = _thisCard.Item.GetLocalization();
					HatRarityLabel.gameObject.SetActive(true);
				}

				CreateAnimalIdleEffect();
			}
			else
			{
				if (CardBacker != null)
				{
					// The sprite name is "card" plus the rarity enum name, for example "cardEpic".
					string resourcePath = "card" + _thisCard.Rarity;
					CardBacker.sprite = GameResourceManager.instance.LoadSprite(resourcePath);
				}

				if (RarityLabel != null)
				{
					string loc_name = "" + card.Rarity;

					if (!string.IsNullOrEmpty(loc_name))
					{
						RarityLabel.text = Localizer.Key(loc_name.ToLower());
					}
				}

				if (CountLabel != null)
				{
					CountLabel.text = "x" + card.Item.Amount;
				}

		        if (card.Item is AnimalCardItem)
                {
                    // Animal cards use the animal's token sprite tinted bronze in CardIcon and
                    // keep CardIconNonOverlay hidden; any other item shows its reward sprite in
                    // CardIconNonOverlay instead.
                    if (CardIcon != null && CardIconNonOverlay != null)
                    {
                        AnimalCardItem acItem = card.Item as AnimalCardItem;
                        if (acItem != null)
                        {
                            string cardIcon = AnimalConfig.instance.GetTokenName(acItem.AnimalId);

                            if (!string.IsNullOrEmpty(cardIcon))
                            {
								if (CardIcon != null)
								{
									CardIcon.sprite = GameResourceManager.instance.LoadSprite(cardIcon);
									CardIcon.color = GameConst.COLOR_TOKEN_BRONZE;
									CardIcon.gameObject.SetActive(true);
								}
							}
                        }

                        CardIconNonOverlay.gameObject.SetActive(false);
                    }
                }
		        else
                {
                    if (CardIcon != null && CardIconNonOverlay != null)
                    {
                        CardIcon.gameObject.SetActive(false);

                        CardIconNonOverlay.sprite = card.Item.GetRewardSprite();
                        CardIconNonOverlay.gameObject.SetActive(true);
                    }
                }

				CreateCardIdleEffect();
			}
        }
    }

	/// <summary>
	/// Common, Uncommon and Legendary hats share the uncommon glow; Rare and Epic have their own.
	/// An unknown rarity logs an error and the default-constructed EffectData is still passed to
	/// CreateEffect.
	/// </summary>
	private void CreateHatIdleEffect()
	{
		EffectData idleEffectData = new EffectData();

		switch (_thisCard.Rarity)
		{
			case RarityType.Common:
			case RarityType.Uncommon:
			case RarityType.Legendary:
			{
				idleEffectData = ParticleManager.instance.OverviewHatGlowUncommonEffect;
			}
			break;

			case RarityType.Rare:
			{
				idleEffectData = ParticleManager.instance.OverviewHatGlowRareEffect;
			}
			break;

			case RarityType.Epic:
			{
				idleEffectData = ParticleManager.instance.OverviewHatGlowEpicEffect;
			}
			break;

			default:
			{
				Log.Error(this, "Unknown gocha hat rarity type " + _thisCard.Rarity);
			}
			break;
		}

		_idleEffect = ParticleManager.instance.CreateEffect(idleEffectData, this.transform.position, default(Quaternion), -1f);
		if (_idleEffect != null)
		{
			// The effect is re-parented to this card and reset to its origin so it follows the
			// card.
			_idleEffect.transform.SetParent(this.transform);
			_idleEffect.transform.localPosition = Vector3.zero;
			_idleEffect.transform.localRotation = Quaternion.identity;
			// Multiplies the effect's existing scale, so the result depends on the scale it was
			// created with.
			_idleEffect.transform.localScale *= 0.13f;
		}
	}

	/// <summary>
	/// Only Legendary animals have an effect; every other rarity logs an error and passes the blank
	/// EffectData.
	/// </summary>
	private void CreateAnimalIdleEffect()
	{
		EffectData idleEffectData = new EffectData();

		switch (_thisCard.Rarity)
		{
			case RarityType.Legendary:
			{
				idleEffectData = ParticleManager.instance.OverviewAnimalLegendaryEffect;
			}
			break;

			default:
			{
				Log.Error(this, "Unknown gocha animal rarity type " + _thisCard.Rarity);
			}
			break;
		}

		_idleEffect = ParticleManager.instance.CreateEffect(idleEffectData, this.transform.position, default(Quaternion), -1f);
		if (_idleEffect != null)
		{
			_idleEffect.transform.SetParent(this.transform);
			_idleEffect.transform.localPosition = Vector3.zero;
			// Lifts the effect 10 units and moves it 5 units along negative Z from the card's
			// origin.
			_idleEffect.transform.localPosition += new Vector3(0.0f, 10.0f, -5.0f);
			_idleEffect.transform.localRotation = Quaternion.identity;
			_idleEffect.transform.localScale *= 0.75f;
		}
	}

	/// <summary>
	/// Common through Epic each map to their own card effect. Legendary only logs a warning and,
	/// like an unknown rarity, leaves the blank EffectData.
	/// </summary>
	private void CreateCardIdleEffect()
	{
		EffectData idleEffectData = new EffectData();

		switch (_thisCard.Rarity)
		{
			case RarityType.Common:
			{
				idleEffectData = ParticleManager.instance.CardIdleCommonEffect;
			}
			break;

			case RarityType.Uncommon:
			{
				idleEffectData = ParticleManager.instance.CardIdleUncommonEffect;
			}
			break;

			case RarityType.Rare:
			{
				idleEffectData = ParticleManager.instance.CardIdleRareEffect;
			}
			break;

			case RarityType.Epic:
			{
				idleEffectData = ParticleManager.instance.CardIdleEpicEffect;
			}
			break;

			case RarityType.Legendary:
			{
				Log.Warning(this, "Attempting to create card idle effect that does not exist. Legendary has no cards only animals.");
			}
			break;

			default:
			{
				Log.Error(this, "Unknown gocha card rarity type " + _thisCard.Rarity);
			}
			break;
		}

		_idleEffect = ParticleManager.instance.CreateEffect(idleEffectData, this.transform.position, default(Quaternion), -1f);
		if (_idleEffect != null)
		{
			_idleEffect.transform.SetParent(this.transform);
			_idleEffect.transform.localPosition = Vector3.zero;
			_idleEffect.transform.localRotation = Quaternion.identity;
			// Unlike the hat and animal effects, the scale is set outright to 0.678 rather than
			// multiplied.
			_idleEffect.transform.localScale = (Vector3.one) * 0.678f;
		}
	}

	private void SpawnHat(string hatName)
    {
        // Skips spawning when a model has already been stored; _currentObject is set only in the
        // spawn callback.
        if (_currentObject == null)
        {
            if (!string.IsNullOrEmpty(hatName))
            {
                // The hat name is resolved to its prefab through the gacha service; an unknown
                // name spawns nothing.
                HatData findItem = ServiceManager.GachaService.GetHat(hatName);
                if (findItem != null)
                {
                    AssetLoader.Spawn<WorldAnimalLoader>(this.gameObject, findItem.PrefabName, HatItemSpawned);
                }
            }
        }
    }

	private void SpawnAnimal(string animal)
	{
		if (_currentObject == null)
		{
			if (!string.IsNullOrEmpty(animal))
			{
				string prefabName = AnimalConfig.instance.GetAnimalPrefabName(animal);
				if (!string.IsNullOrEmpty(prefabName))
				{
					AssetLoader.Spawn<WorldAnimalLoader>(this.gameObject, prefabName, AnimalItemSpawned);
				}
			}
		}
	}

	/// <summary>
	/// Spawn callback: moves the hat onto the "CardChest" layer, parents it to HatParent and resets
	/// its local transform. If HatParent is unset, the hat is stored but left where it spawned.
	/// </summary>
	private void HatItemSpawned(GameObject hat)
    {
        if (hat != null)
        {
            _currentObject = hat;

			if (_currentObject != null && HatParent != null)
			{
				Util.SetLayerAll(_currentObject, LayerMask.NameToLayer("CardChest"));

				_currentObject.transform.SetParent(HatParent.transform);

				Util.ResetTransformLocal(_currentObject);
			}
        }
    }

	/// <summary>
	/// Does the same as the hat callback under AnimalParent, then starts the card celebration
	/// animation if the model has an AnimalController.
	/// </summary>
	private void AnimalItemSpawned(GameObject animal)
	{
		if (animal != null)
		{
			_currentObject = animal;

			if (_currentObject != null && AnimalParent != null)
			{
				Util.SetLayerAll(_currentObject, LayerMask.NameToLayer("CardChest"));

				_currentObject.transform.SetParent(AnimalParent.transform);

				Util.ResetTransformLocal(_currentObject);

				AnimalController animalController = _currentObject.GetComponent<AnimalController>();
				if (animalController != null)
				{
					animalController.PlayCardCelebration();
				}
			}
		}
	}
}
