/*
 * Spawns the FTUE board creature's animal model according to its configured type and drives its
 * Animator from FTUE animation clips. Awake picks a prefab name and asks FTUEAnimalLoader to spawn
 * it. The load callback caches the Animator and sets up materials and appearance. Clips that
 * arrive before the Animator exists are ignored. MOVE clips compare the clip's target board
 * position with the parent's current one to choose a walk direction. Other clip types set Animator
 * triggers, and sleep and charge clips also spawn a particle effect that self-destructs after the
 * clip's duration.
 */
using UnityEngine;

public class FtueBoardCreature : MonoBehaviour, IFTUEAnimListener
{
    private enum CreatureType
    {
        Tortoise,
        Hare,
        Lion
    }

    /// <summary>
    /// Chooses the prefab in Awake; Lion uses the player's favorite creature rather than a fixed
    /// animal name.
    /// </summary>
    [SerializeField] CreatureType _creatureType;

    // The animator which will play animations for this object.
	private Animator _animator;
	
	// Animator Param Constants
	private const string _idleParam = "IsInIdle";
    private const string _walkRightParam = "WalkRight";
	private const string _walkDownParam = "WalkDown";
	private const string _walkUpParam = "WalkUp";
	private const string _celebrateParam = "Celebrate";
	private const string _defeatParam = "Defeat";
	private const string _ftueSleepParam = "FtueSleep";
	private const string _stepsLeftParam = "StepsLeft";
	private const string _unfreezeParam = "Unfreeze";
	private const string _numSwapsUntilRivalMove = "NumSwapsUntilRivalMove";
	private const string _goToIdleParam = "FtueIdle";

	void Awake ()
	{
        string prefabName = null;
        switch(_creatureType)
        {
            case CreatureType.Tortoise: 
                prefabName = AnimalConfig.instance.GetAnimalPrefabName("tortoise");
                break;
            case CreatureType.Hare:
                prefabName = AnimalConfig.instance.GetAnimalPrefabName("hare");
                break;
            case CreatureType.Lion:
                prefabName = AnimalConfig.instance.GetAnimalPrefabName(PlayerState.GetFavoriteCreature());
                break;
            default:
                Log.Error(this, "Unknown creature type: " + _creatureType.ToString());
                break;
        }

        if (prefabName != null)
        {
            FTUEAnimalLoader.Spawn(gameObject, prefabName, animalLoaded);
        }
	}
	
	// Handle Animation Changes
	public void OnClipStarted(FTUEAnimClip clip)
	{
		if(_animator != null && clip != null)
		{
            AnimationType type = clip.Type;
			switch(type)
			{
				case AnimationType.MOVE:
				{
					// Board cells are 70 units, so with origin x 0, ShiftX 2 and the parent at
					// local x 70, xDist is 140 - 70 = 70, which counts as horizontal movement.
					float xDist = FTUEAnimClip.BOARD_ORIGIN.x + clip.ShiftX * 70 - transform.parent.localPosition.x;
                    // Any nonzero horizontal difference, left or right, plays the walk-right
                    // animation; vertical movement is only checked when x is unchanged.
                    if (xDist > 0 || xDist < 0)
                    {
                        walk(_walkRightParam, clip.Duration);
                    }
                    else
                    {
                        float yDist = FTUEAnimClip.BOARD_ORIGIN.y + clip.ShiftY * 70 - transform.parent.localPosition.y;
                        // When neither axis differs, no walk is started.
                        if (yDist > 0)
                        {
                            walk(_walkUpParam, clip.Duration);
                        }
                        else if (yDist < 0)
                        {
                            walk(_walkDownParam, clip.Duration);
                        }
                    }
                }
                break;
				
				case AnimationType.CELEBRATE:
				{
					_animator.SetTrigger(_celebrateParam);
				}
                break;
				
				case AnimationType.DEFEAT:
				{
					_animator.SetTrigger(_defeatParam);
				}
                break;
				
				case AnimationType.SLEEP:
				{
                    EffectController zzzEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.FTUERivalZsEffect, gameObject.transform.position, new Quaternion());
                    if (zzzEffect != null) 
                    {
                        EffectSelfDestruct effectDestruct = zzzEffect.gameObject.GetComponent<EffectSelfDestruct>();
                        if(effectDestruct != null)
                        {
                            effectDestruct.StartSelfDestruct(clip.Duration);
                        }
                    }
                    // Tells the Animator that two swaps remain before the rival moves;
                    // READY_TO_MOVE lowers this to one.
                    _animator.SetInteger(_numSwapsUntilRivalMove, 2);
					_animator.SetTrigger(_ftueSleepParam);										
				}
                break;
				
				case AnimationType.READY_TO_MOVE:
				{
                    EffectController chargeEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.FTUERivalChargeEffect, gameObject.transform.position, new Quaternion());
                    if (chargeEffect != null) 
                    {
                        EffectSelfDestruct effectDestruct = chargeEffect.gameObject.GetComponent<EffectSelfDestruct>();
                        if(effectDestruct != null)
                        {
                            effectDestruct.StartSelfDestruct(clip.Duration);
                        }
                    }
                    _animator.SetInteger(_numSwapsUntilRivalMove, 1);
                    _animator.SetTrigger(_unfreezeParam);
                }
                break;
                
                case AnimationType.IDLE:
                {
                    _animator.SetTrigger(_goToIdleParam);
                }
                break;
			
				default:
				Log.Debug(this, "No animation handling for state: " + clip.Type.ToString());
                break;
			}
		}
	}
	
	/// <summary>
	/// Sets the idle flag and the direction flag, then clears only the direction flag after the
	/// clip's duration. The delayed call is tied to this object so that OnDestroy can cancel it.
	/// </summary>
	private void walk(string param, float duration)
	{
        _animator.SetBool(_idleParam, true);
        _animator.SetBool(param, true);
		LeanTween.delayedCall(gameObject, duration, () =>
		{
			_animator.SetBool(param, false);
		});
	}
	
	private void animalLoaded(GameObject animalObj)
	{
		if (animalObj != null)
		{
			_animator = animalObj.GetComponent<Animator>();
			if(_animator != null)
			{
				_animator.SetBool(_idleParam, true);
			}
            AnimalController ac = animalObj.GetComponent<AnimalController>();
            if (ac != null)
            {
                ac.SetOrthographicMaterials();
                // Uses the fixed "animalLion" key for every creature type.
                ac.UpdateAppearance("animalLion", null, true, false);
            }
		}
	}
	
	private void OnDestroy()
	{
		// Cancels pending delayed walk resets so they cannot touch the Animator after destruction.
		LeanTween.cancel(gameObject);
	}
}
