/*
 * Initializes the content event guide for the selected level when the menu starts.
 */
using UnityEngine;

public class WarningContentEventMenu : AcceptDeclineController
{
    private LevelNode _thisNode;
    public ContentEventGuide MyContentEventGuide;

	private void Start()
	{
		MyContentEventGuide.Init(true, GameManager.SelectedLevel);
	}
}
