using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The park's hat menu (HatSelectionMenuNew, from SafariPanelController.OnHatButtonPressed): a button per hat of the
/// gacha's list, pressable once the hat is unlocked, that puts it on the favourite animal. Closing brings the park's
/// own screen back.
/// </summary>
public class HatSelectionMenuController : MonoBehaviour
{
	public Button HatButtonPrefab;
	public Transform ButtonParent;

	void Start()
	{
		// The menu has been seen, so the park's new-hat badge goes.
		PlayerState.ClearNewestHat();
		if (HatButtonPrefab == null || ButtonParent == null)
		{
			return;
		}

		string animal = PlayerState.GetFavoriteCreature();
		foreach (HatData hat in ServiceManager.GachaService.GetHats())
		{
			if (hat.Enabled)
			{
				string hatName = hat.Name;
				Button button = Instantiate(HatButtonPrefab);
				button.name = hatName;
				button.transform.SetParent(ButtonParent, false);
				Text label = button.GetComponentInChildren<Text>(true);
				if (label != null)
				{
					label.text = Localizer.Key(hatName) + (PlayerState.GetFavoriteHat(animal) == hatName ? " *" : "");
				}
				button.interactable = PlayerState.IsHatUnlocked(hatName, animal);
				button.onClick.AddListener(() => selectHat(animal, hatName));
			}
		}
	}

	private void selectHat(string animal, string hatName)
	{
		SoundManager.PlaySFX("button_press");
		PlayerState.SetFavoriteHat(animal, hatName);
		ClosePressed();
	}

	public void ClosePressed()
	{
		MenuManager.PopMenu(gameObject);
		if (SafariPanelController.instance != null)
		{
			SafariPanelController.instance.ShowMainUI(true);
		}
	}
}
