using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A finished stage's row in the park sign's list: its icon, description and number.
/// </summary>
public class SafariSignCheckElement : MonoBehaviour
{
	public Image StageIcon;
	public Text DescriptionLabel;
	public Text NumberLabel;

	public void Init(SafariNodeStageData stage, int number, int total)
	{
		if(StageIcon != null && !string.IsNullOrEmpty(stage.IconName))
		{
			StageIcon.sprite = GameResourceManager.instance.LoadSprite(stage.IconName);
		}

		if(DescriptionLabel != null)
		{
			DescriptionLabel.text = Localizer.Key(stage.DescriptionLocKey);
		}

		if(NumberLabel != null)
		{
			NumberLabel.text = number + " / " + total;
		}
	}
}
