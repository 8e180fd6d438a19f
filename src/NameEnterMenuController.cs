using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the player for the name clanmates and friends see. A name typed and confirmed is kept
/// (PlayerState.SetPlayerName, which sends it on to the server) and the menu closes; an empty one
/// is not taken.
/// </summary>
public class NameEnterMenuController : MonoBehaviour
{
	public InputField NameInput;

	public void ConfirmPressed()
	{
		if (NameInput != null && !string.IsNullOrEmpty(NameInput.text.Trim()))
		{
			PlayerState.SetPlayerName(NameInput.text.Trim());
			MenuManager.PopMenu(gameObject);
		}
	}
}
