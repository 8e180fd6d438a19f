/*
 * When this component wakes, it turns the named animal toward the walk offset over 0.2 seconds. It
 * then forces the walk animation, moves the animal by the offset over the set duration and returns
 * it to idle. Disabling the component cancels tweens and idles the animal.
 */
using UnityEngine;

public class AnimalDialogWalk : MonoBehaviour
{
	[SerializeField]
	private string _animalName;
	[SerializeField]
	private Vector3 _walkOffset;
	[SerializeField]
	private float _walkDuration = 1f;
	
	private AnimalController _animal;
	
	private void Awake()
	{
		_animal = AnimalDialogUtils.GetAnimal(_animalName);
		
		if(_animal != null)
		{
			_animal.Turn(0.2f);
			Quaternion rot = Quaternion.LookRotation(_walkOffset);
			LeanTween.rotate(_animal.gameObject, rot.eulerAngles, 0.2f).setEase(LeanTweenType.linear)
				.setOnComplete(() =>
				{
					_animal.ForceWalk(true);
					// The target is computed when the turn finishes, from the animal's position at
					// that moment.
					LeanTween.move(_animal.gameObject, _animal.transform.position + _walkOffset, _walkDuration)
						.setOnComplete(_animal.GoIdle);
				});
		}
	}
	
	private void OnDisable()
	{
		LeanTween.cancel(gameObject);
		if(_animal != null)
		{
			_animal.GoIdle();
		}
	}
}
