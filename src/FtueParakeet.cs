/*
 * Spawns the parakeet model for the FTUE and animates it from clips: it stays hidden in a 2x2
 * square until revealed, then flies. The _isRevealed flag keeps idle and children-active clips
 * from resetting a bird that is already revealed. Fade and children-inactive clips clear the flag
 * and cancel tweens, so the next idle hides it again.
 */
using UnityEngine;

public class FtueParakeet : MonoBehaviour, IFTUEAnimListener
{
	private Animator _animator;
	
	// Animator Params
	private const string _hiddenSquareAnim = "Hidden2x2";
	private const string _flyingIdleParam = "FlyIdle";
	
	// Animation vars
	private bool _isRevealed = false;
	private readonly Vector3 _startLocalPos = new Vector3(0.5f, -1, 0f);
	private readonly float _scaleAnimationDuration = 0.5f;
	
	private void Awake()
	{
		string prefabName = AnimalConfig.instance.GetAnimalPrefabName("parakeet");
		
		FTUEAnimalLoader.Spawn(gameObject, prefabName, animalLoaded);
	}
	
	// Handle Animation Changes
	public void OnClipStarted(FTUEAnimClip clip)
	{
		if(_animator != null && clip != null)
		{
			switch(clip.Type)
			{
				case AnimationType.CHILDRENACTIVE:
				case AnimationType.IDLE:
				{
					if(!_isRevealed)
					{
						_animator.transform.localScale = Vector3.one;
						// Board cells are 70 units, so the start offset of (0.5, -1) cells becomes
						// (35, -70) in local units.
						transform.localPosition = _startLocalPos * 70f;
						_animator.Play(_hiddenSquareAnim);
					}
				}
				break;
				
				case AnimationType.REVEAL:
				{
					_isRevealed = true;
					_animator.SetTrigger(_flyingIdleParam);
					Vector3 move = new Vector3(0f, -70f, 0f);
					// Moves this object, not the model, to (0, -70) while the model scales to 2.5
					// over half a second.
					LeanTween.moveLocal(gameObject, move, _scaleAnimationDuration).setEase(LeanTweenType.easeInOutQuad);
					LeanTween.scale(_animator.gameObject, Vector3.one * 2.5f, _scaleAnimationDuration).setEase(LeanTweenType.easeInOutQuad);
				}
				break;
				
				case AnimationType.FADE:
				case AnimationType.CHILDRENINACTIVE:
				{
					LeanTween.cancel(gameObject);
					_isRevealed = false;
				}
				break;
			
				default:
				Log.Debug(this, "No animation handling for state: " + clip.Type.ToString());
			    break;
			}
		}
	}
	
	private void animalLoaded(GameObject animalObj)
	{
		if (animalObj != null)
		{
			_animator = animalObj.GetComponent<Animator>();
		}
	}
	
	private void OnDestroy()
	{
		LeanTween.cancel(gameObject);
	}
}
