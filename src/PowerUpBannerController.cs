/*
 * Base for banner displays. It spawns the player's favourite animal, or the DefaultAnimalName
 * animal if the favourite is not found, and attaches it under AnimalRoot. Loading goes through
 * AssetLoader.Spawn with AnimalLoaded as the callback, and that callback hands off to
 * PlayAnimation, which here does nothing and subclasses override. TintBackground and the protected
 * constants are helpers for those subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUpBannerController : MonoBehaviour
{
	[SerializeField]
	protected GameObject AnimalRoot;

	[SerializeField]
	string DefaultAnimalName;

	protected GameObject _animal;

	protected Animation _thisAnimation;

	public RawImage Background;

	protected const float JUMP_ANTICIPATION_OFFSET = 0.05f;
	protected const float ANIMATION_SEQUENCE_START_DELAY = 1.0f;
	protected const float ANIMATION_SEQUENCE_INTERVAL = 3.0f;
	protected const float GAME_PIECE_TINT_DURATION = 0.5f;

	public void Awake()
	{
		Init();
	}

	public void Init()
	{
		if(AnimalConfig.instance != null)
		{
			// The fallback name is tried only when the favourite creature lookup returns null.
			AnimalData ad = AnimalConfig.instance.GetAnimal(PlayerState.GetFavoriteCreature());
			if(ad != null)
			{
				AssetLoader.Spawn<BoardAnimalLoader>(gameObject, ad.PrefabName, AnimalLoaded);
			}
			else 
			{
				ad = AnimalConfig.instance.GetAnimal(DefaultAnimalName);
				if(ad != null)
				{
					AssetLoader.Spawn<BoardAnimalLoader>(gameObject, ad.PrefabName, AnimalLoaded);
				}
			}
		}
	}

	public void AnimalLoaded(GameObject animal)
	{
		if(animal != null && AnimalRoot != null)
		{
			animal.SetActive(true);
			_animal = animal;
			// The animal takes the banner's layer so that whichever camera draws the banner also
			// draws it.
			Util.SetLayerAll(_animal, gameObject.layer);
			animal.transform.SetParent(AnimalRoot.transform);
			// The local transform is reset so the animal sits exactly at AnimalRoot, whatever the
			// prefab carried.
			animal.transform.localPosition = Vector3.zero;
			animal.transform.localRotation = Quaternion.identity;
			animal.transform.localScale = Vector3.one;

			AnimalController ac = animal.GetComponent<AnimalController> ();
			if (ac != null)
			{
				// Appearance is set from the favourite creature name and its hat.
				string prefabName = PlayerState.GetFavoriteCreature();
				string hatPrefabName = PlayerState.GetFavoriteHat(prefabName);
				ac.UpdateAppearance(prefabName, hatPrefabName, false, false);
				ac.SetOrthographicMaterials();
			}

			// Can be null if the model has no Animation component.
			_thisAnimation = animal.GetComponentInChildren<Animation>();

			PlayAnimation();
		}
	}

	#region End&Delete

	protected void TintBackground(Color color1, Color color2, float delay = 0.0f)
	{
		// A 0 to 1 tween over 0.5 s blends the background colour; at value 0.5 it is halfway
		// between color1 and color2.
		LeanTween.value(gameObject, 0.0f, 1.0f, GAME_PIECE_TINT_DURATION).setOnUpdate((float value)=>
		                                                                              {
			if(Background != null)
			{
				Background.color = Color.Lerp(color1, color2, value);
			}
		}).setDelay(delay);
	}

	#endregion

	/// <summary>
	/// Runs once the animal is loaded and attached.
	/// </summary>
	public virtual void PlayAnimation()
	{

	}
}
