using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One friend in a selectable friend list: picture, name and a toggle. Toggling it reports the
/// element and its new state to OnElementSelected.
/// </summary>
public class FriendElement : MonoBehaviour
{
	public Toggle MyToggle;
	public Text NameLabel;
	public ProfilePicture Picture;

	public event Action<FriendElement, bool> OnElementSelected;

	public SocialFriend Context { get; private set; }

	public void Init(SocialFriend friend, bool selected)
	{
		Context = friend;
		if (NameLabel != null)
		{
			NameLabel.text = friend.Name;
		}
		if (Picture != null)
		{
			Picture.Init(friend);
		}
		if (MyToggle != null)
		{
			MyToggle.isOn = selected;
		}
	}

	/// <summary>
	/// The toggle's value-changed handler.
	/// </summary>
	public void OnToggleChanged()
	{
		if (OnElementSelected != null && MyToggle != null)
		{
			OnElementSelected(this, MyToggle.isOn);
		}
	}
}
