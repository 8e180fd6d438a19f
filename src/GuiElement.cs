using UnityEngine;

/// <summary>
/// A cheat console control and where it goes among its group's controls.
/// </summary>
public class GuiElement
{
	public GameObject GuiObject;
	public int Priority;
}
