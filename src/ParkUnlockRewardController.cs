/*
 * Shows the unlimited-life reward for park unlocks as an hour count, plays a sound, then closes
 * itself after three seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParkUnlockRewardController : MonoBehaviour 
{
	public Canvas MainCanvas;
	public Text AmountLabel;

	private const float _removeDelay = 3f;

	// Use this for initialization
	private void Start ()
	{
		if (MainCanvas != null)
		{
			MainCanvas.worldCamera = CameraManager.GetUICamera();
		}

		if (AmountLabel != null)
		{
			// The config value is divided by 60: 90 gives 1.5, shown with one decimal, while 120
			// gives 2, shown with none.
			float hours = (float)GameConfig.instance.UnlimitedLifeRewardForParks / 60f;
			string amountText = string.Empty;

			if (hours % 1f == 0)
			{
				amountText = hours.ToString("N0");
			}
			else
			{
				amountText = hours.ToString("N1");
			}

			// Only values above one take the plural key, so 0.5 and 1 both read as hour.
			if (hours > 1f)
			{
				AmountLabel.text = "+" + amountText + " " +Localizer.Key("hours");
			}
			else
			{
				AmountLabel.text = "+" + amountText + " " +Localizer.Key("hour");
			}
		}
		SoundManager.PlaySFX("favorite_animal",0.6f);
		this.Invoke(Remove, _removeDelay);
	}

	private void Remove()
	{
		SoundManager.PlaySFX("popup_close");
		MenuManager.PopMenu(gameObject, 0.1f);
	}
	
	private void OnDestroy()
	{
		this.CancelInvoke(Remove);
	}
}
