/*
 * A picker for ResourceType: a popup menu of buttons, each described by a ResourceEditInfo.
 * Choosing a button stores its type in SelectedResource, shows its sprite in SelectedImage and
 * closes the menu. Awake hides the menu, paints each button's sprite and selects the first entry's
 * type.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ResourceEditInfo
{
	public Image BtnImage;

	public Sprite ResourceSprite;

	public ResourceType ResourceType;
}

public class ResourceEditSelect : MonoBehaviour
{
	public GameObject SelectMenu;

	public Image SelectedImage;

	public ResourceEditInfo[] ButtonInfo;

	[HideInInspector]
	public ResourceType SelectedResource = ResourceType.Leaves;

	private void Awake()
	{
		CloseSelectMenu();
		if (ButtonInfo != null && ButtonInfo.Length > 0)
		{
			for (int i = 0; i < ButtonInfo.Length; i++)
			{
				if (ButtonInfo[i].BtnImage != null)
				{
					ButtonInfo[i].BtnImage.sprite = ButtonInfo[i].ResourceSprite;
				}
			}
			// Only the type is set here; SelectedImage keeps its sprite until SelectResource runs.
			SelectedResource = ButtonInfo[0].ResourceType;
		}
	}

	public void SetSelectedResource(string resName)
	{
		// Names not in the enum fall back to Leaves; Enum.IsDefined matches names
		// case-sensitively.
		ResourceType resType = ResourceType.Leaves;
		if (System.Enum.IsDefined(typeof(ResourceType), resName))
		{
			resType = (ResourceType)System.Enum.Parse(typeof(ResourceType), resName);
		}
		SetSelectedResource(resType);
	}

	public void SetSelectedResource(ResourceType resType)
	{
		if (ButtonInfo != null && ButtonInfo.Length > 0)
		{
			for (int i = 0; i < ButtonInfo.Length; i++)
			{
				// Picks the first button with this type; if none matches, nothing changes and the
				// menu is not closed.
				if (ButtonInfo[i].ResourceType == resType)
				{
					SelectResource(i);
					break;
				}
			}
		}
	}

	public void OpenSelectMenu()
	{
		if (SelectMenu != null)
		{
			SelectMenu.SetActive(true);
			// Places the menu at this component's position each time it opens.
			SelectMenu.transform.position = base.transform.position;
		}
	}

	public void CloseSelectMenu()
	{
		if (SelectMenu != null)
		{
			SelectMenu.SetActive(false);
		}
	}

	public void SelectResource(int index)
	{
		if (ButtonInfo != null && ButtonInfo.Length > 0)
		{
			// Out-of-range indices are clamped, e.g. 7 with three buttons selects index 2.
			index = Mathf.Clamp(index, 0, ButtonInfo.Length - 1);
			SelectedResource = ButtonInfo[index].ResourceType;
			if (SelectedImage != null)
			{
				SelectedImage.sprite = ButtonInfo[index].ResourceSprite;
			}
		}
		// Closes the menu even when ButtonInfo is empty.
		CloseSelectMenu();
	}
}
