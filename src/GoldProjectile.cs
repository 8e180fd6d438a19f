/*
 * Spawns a hidden baby penguin and a flying egg as children of this object, flies the egg to a
 * destination, then hatches it into the penguin and later destroys everything. Awake requests both
 * models from AssetLoader. Unless IsManuallyTriggering is set, Start aims near the penguin scene's
 * egg destination and starts the flight, whose move tween ends in hatchEgg. hatchEgg swaps the egg
 * for a break effect and the penguin, then schedules self-destruction; that timer and OnDestroy
 * both go through Cleanup.
 */
using UnityEngine;

/// <summary>
/// Allows reuse of egg breaking.
/// </summary>
public class GoldProjectile : MonoBehaviour {
	private GameObject _penguin;
	private GameObject _flyingEgg;
	
	private const string MATCH_ANIM = "Match";
	private const string RANDOM_ID = "RandomWalk";
	private const float PENGUIN_Z_OFFSET = 92;

	public Vector3 ProjectileDestination;

	/// <summary>
	/// When true, Start neither sets the destination, applies InitialScale nor starts the flight,
	/// so the caller must set ProjectileDestination and call AnimateToDestination.
	/// </summary>
	public bool IsManuallyTriggering;
	public bool ShouldWaddleOffscreen;

	public float InitialScale;
	public float RevealScale;
	
	private void Awake()
	{
		string penguinPrefabName = AnimalConfig.instance.GetAnimalPrefabName("baby_penguin");
		if (penguinPrefabName != null)
		{
			AssetLoader.Spawn<BoardAnimalLoader>(gameObject, penguinPrefabName, AnimalLoaded);
		}

		AssetLoader.Spawn<BoardAnimalLoader>(gameObject, "Pfegg_geo.prefab", FlyingEggLoaded);
	}

	private void Start () 
	{
		if (!IsManuallyTriggering)
		{
			PenguinSceneView scene = BoardUtil.GetActiveSceneView<PenguinSceneView>();
			if(scene != null)
			{
				Vector3 position = scene.GetEggDestination();
				// Random.value is in [0, 1], so the landing point shifts by up to 1 unit in x and
				// 0.1 in y, while z stays this object's own.
				Vector3 offset = new Vector3(Random.value * 1, Random.value * 0.1f, 0);
				ProjectileDestination = new Vector3(position.x, position.y, transform.position.z) + offset;
			}

			// Set before the tweens start so the scale tween grows from InitialScale to
			// RevealScale.
			gameObject.transform.localScale = Vector3.one * InitialScale;
			AnimateToDestination();
		}
    }

    public void AnimalLoaded(GameObject animal)
	{
		if (animal != null)
		{
			// Kept inactive until hatchEgg reveals it.
			animal.SetActive(false);
			_penguin = animal;
			Util.SetLayerAll(_penguin, gameObject.layer);
			_penguin.transform.localPosition = Vector3.zero;
			_penguin.transform.rotation = Quaternion.Euler(GameConfig.instance.Board.PenguinWalkRotation);
		}
	}

	public void FlyingEggLoaded(GameObject egg)
	{
		if (egg != null)
		{
			_flyingEgg = egg;
			Util.SetLayerAll(_flyingEgg, gameObject.layer);

			_flyingEgg.AddComponent<SortedModel>();

			Animator eggAnimator = _flyingEgg.GetComponent<Animator>();
			if(eggAnimator != null)
			{
				eggAnimator.Play(MATCH_ANIM);
			}
		}
	}

	public void AnimateToDestination()
	{
		float duration = GameConfig.instance.Board.EggMoveDuration;
		// All three tweens share one duration, and only the move's completion triggers hatchEgg.
		LeanTween.move(gameObject, ProjectileDestination, duration).setEase(LeanTweenType.easeInQuad).setOnComplete(hatchEgg);
		LeanTween.rotate(gameObject, new Vector3(0f, 0f, 90f), duration);
		LeanTween.scale(gameObject, Vector3.one * RevealScale, duration);
	}

	private void hatchEgg()
	{
		float scaleDown = GameConfig.instance.Board.BabyPenguinHatchDelay;
		WorldEventManager.TriggerEvent(WorldEventType.PENGUIN_HATCHED);

		if (_flyingEgg != null)
		{
			_flyingEgg.SetActive(false);
		}

		SoundManager.PlaySFX("penguin_egg_hatch");

		EffectController ec = ParticleManager.instance.CreateEffect(ParticleManager.instance.EggBreakEffect, transform.position, transform.rotation);
		if (ec != null)
		{
			Util.SetLayerAll(ec.gameObject, gameObject.layer);
			ec.transform.localScale = gameObject.transform.localScale;
		}

		if (_penguin != null)
		{
			Vector3 finalScale = _penguin.transform.localScale;
			// Halving and then tweening back makes the penguin grow to its loaded scale over
			// BabyPenguinHatchDelay: a loaded scale of 2 starts at 1.
			_penguin.transform.localScale = finalScale * .5f;
			_penguin.SetActive(true);

			_penguin.transform.position = new Vector3(_penguin.transform.position.x, _penguin.transform.position.y, _penguin.transform.position.z + PENGUIN_Z_OFFSET);

			LeanTween.scale(_penguin, finalScale, scaleDown);
			Animator anim = _penguin.GetComponentInChildren<Animator>();
			if (anim != null)
			{
				SoundManager.PlaySFX("penguin_drop");
				float timeUntilDestroyed = GameConfig.instance.Board.BabyPenguinWalkDuration;

				if (!ShouldWaddleOffscreen)
				{
					timeUntilDestroyed = GameConfig.instance.Board.BabyPenguinIdleDuration;
					anim.Play("Idle");
				}

				// The timer is bound to _penguin, so Cleanup cancelling the penguin's tweens also
				// cancels it; it is only scheduled when the penguin has an Animator.
				LeanTween.delayedCall(_penguin, timeUntilDestroyed, delegate ()
				{
					if (gameObject != null) // gameObject will have been destroyed if we are about to destroy it, so it's too late
					{
						Cleanup(ref _penguin);
						Destroy(gameObject);
					}
				});
			}
		}
	}

	private void OnDestroy()
	{
		Cleanup(ref _penguin);
		Cleanup(ref _flyingEgg);
		LeanTween.cancel(gameObject);
	}

	/// <summary>
	/// Takes the field by ref so it is nulled, which makes a second call for the same field do
	/// nothing.
	/// </summary>
	private void Cleanup(ref GameObject obj)
	{
		if (obj != null)
		{
			AssetLoader.Despawn(gameObject, obj);
			LeanTween.cancel(obj);
			Destroy(obj);
			obj = null;
		}
	}
}
