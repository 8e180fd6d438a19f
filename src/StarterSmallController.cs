/*
 * Shows a compact starter popup. It plays an opening sound and schedules PlayEndVO. It also
 * listens for STARTER_HIGHLIGHTED to record the latest animal and reveal the submit button.
 * SubmitPressed then favorites that animal and closes the menu.
 */
using UnityEngine;

public class StarterSmallController : MonoBehaviour
{
	public GameObject SubmitButton = null;

	const float _endVODelay = 2.5f;

	private string _animalSelected = string.Empty;

	private void Start()
	{
		SoundManager.PlaySFX("popup_open");

		Util.Invoke(this, PlayEndVO, _endVODelay);

		WorldEventManager.RegisterForEvent(WorldEventType.STARTER_HIGHLIGHTED, AnimalSelected);
	}

	public void AnimalSelected(object param)
	{
		// A later highlight replaces the earlier one.
		_animalSelected = (string)param;

		Log.Warning(this, "Designers need to specify an analytics id for the animal selected tutorial!");

		if (SubmitButton != null && !SubmitButton.activeInHierarchy)
		{
			SubmitButton.SetActive(true);
		}
	}

	public void SubmitPressed()
	{
		// Submitting is ignored until some animal has been highlighted.
		if (!string.IsNullOrEmpty(_animalSelected))
		{
			PlayerState.FavoriteCreature(_animalSelected);

			Log.Warning(this, "Designers need to specify an analytics id for the animal confirmed tutorial!");
			MenuManager.PopMenu(gameObject, 0.25f, false);
		}
	}

	private void PlayEndVO()
	{
	}

	private void OnDestroy()
	{
		// This cancels the scheduled call if the popup closes before the delay ends.
		Util.CancelInvoke(this, PlayEndVO);
	}
}
