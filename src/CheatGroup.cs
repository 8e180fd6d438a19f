/*
 * Presents one collapsible group of cheat buttons. A toggle button shows or hides the buttons
 * container, which starts hidden. InitGroup tints the group and sets its label, and AddElement
 * moves each element's object under the container.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheatGroup : MonoBehaviour {
	[SerializeField]
	private GameObject _buttonsParent;
	[SerializeField]
	private Button _groupToggleButton;
	[SerializeField]
	private Text _groupText;
	[SerializeField]
	private Image _groupImage;
	[SerializeField]
	private Image _buttonImage;

	public string GroupName {
		get;
		private set;
	}
	private void Awake () {
		if(_groupToggleButton != null)
		{
			_groupToggleButton.onClick.AddListener(OnToggle);
		}
		if(_buttonsParent != null)
		{
			_buttonsParent.SetActive (false);
		}
	}

	public void InitGroup(string groupName, Color color)
	{
		if(_groupImage != null && _buttonImage != null)
		{
			_groupImage.color = color;
			_buttonImage.color = color;
		}
		if(_groupToggleButton != null && _groupText != null)
		{
			
			// GroupName is set only when both the toggle button and label exist. Otherwise it
			// stays null.
			GroupName = groupName;
			_groupText.text = groupName;	
		}
	}

	public void OnToggle () {
		if(_buttonsParent != null)
		{
			_buttonsParent.SetActive(!_buttonsParent.activeSelf);
		}
	}
	public void AddElement(GuiElement element)
	{
		if(_buttonsParent != null && element != null)
		{
			element.GuiObject.transform.SetParent(_buttonsParent.transform, false);
			// The element's priority is used directly as its sibling index within the container.
			element.GuiObject.transform.SetSiblingIndex( element.Priority );	
		}
	}
}
