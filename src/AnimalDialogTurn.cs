/*
 * When this component wakes, it finds two named animals in the loaded safari and rotates the first
 * to face the second over a set duration. When the rotation ends, the first animal is left in
 * non-randomized idle. Disabling the component cancels tweens and sends the animal back to idle.
 * AnimalDialogUtils does the name lookup for this component and for the walk component.
 */
using UnityEngine;

public class AnimalDialogTurn : MonoBehaviour
{
	[SerializeField]
	private string _animalName;
	[SerializeField]
	private string _turnToAnimalName;
	[SerializeField]
	private float _turnDuration = 0.5f;
	
	private AnimalController _animal;
	private AnimalController _turnToAnimal;
	
	private void Awake()
	{
		// Either lookup gives null if no safari is loaded or no animal has that name, and then
		// nothing is tweened.
		_animal = AnimalDialogUtils.GetAnimal(_animalName);
		_turnToAnimal = AnimalDialogUtils.GetAnimal(_turnToAnimalName);
		
		if(_animal != null && _turnToAnimal != null)
		{
			_animal.Turn(_turnDuration);
			Quaternion rot = Quaternion.LookRotation(_turnToAnimal.transform.position - _animal.transform.position);
			LeanTween.rotate(_animal.gameObject, rot.eulerAngles, _turnDuration)
				.setEase(LeanTweenType.linear).setOnComplete(() => { _animal.SetIdleRandomized(false); } );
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

public static class AnimalDialogUtils
{
	/// <summary>
	/// Scans every AnimalController under the safari loader object and returns the first one whose
	/// name matches exactly, or null.
	/// </summary>
	public static AnimalController GetAnimal(string animalName)
	{
		AnimalController animal = null;
		GameObject safariObj = SafariManager.LoaderObject;
		if(safariObj != null)
		{
			AnimalController[] animals = safariObj.GetComponentsInChildren<AnimalController>();
			foreach(AnimalController a in animals)
			{
				if(a.GetAnimalName() == animalName)
				{
					animal = a;
					break;
				}
			}
		}
		
		return animal;
	}
}
