using UnityEngine;

public class ClanMenuController : MonoBehaviour
{
	//The current tab of parent clan menu we are on
	public enum ClanTabs
	{
		Chat,
		Pack,
		Rank
	}
	
	public Animator AnimController;
	
	//Our content panels
	public GameObject ChatPanel;
	public GameObject PackPanel;
	public GameObject RankPanel;
	
	//Tab activation symbols
	public GameObject ChatSelected;
	public GameObject PackSelected;
	public GameObject RankSelected;
	
	/// <summary>
	/// Starts as Chat, the first enum value, so pressing Chat before any other tab does nothing and
	/// the panels keep whatever state they were set to.
	/// </summary>
	private ClanTabs _currentTab;
	
	//--Button Activation--
	public void ChatPressed()
	{
		if(_currentTab!=ClanTabs.Chat)
		{
			_currentTab=ClanTabs.Chat;
			UpdatePanels();
			UpdateTabs();
		}
	}
	
	public void PackPressed()
	{
		if(_currentTab!=ClanTabs.Pack)
		{
			_currentTab=ClanTabs.Pack;
			UpdatePanels();
			UpdateTabs();
		}
	}
	
	public void RankPressed()
	{
		if(_currentTab!=ClanTabs.Rank)
		{
			_currentTab=ClanTabs.Rank;
			UpdatePanels();
			UpdateTabs();
		}
	}
	
	//Change sub content panels based on button pressed
	private void UpdatePanels()
	{
		// All three panels must be assigned; if any one is missing, none are toggled.
		if(ChatPanel!=null && PackPanel!=null && RankPanel!=null)
		{
			ChatPanel.SetActive(_currentTab==ClanTabs.Chat);
			PackPanel.SetActive(_currentTab==ClanTabs.Pack);
			RankPanel.SetActive(_currentTab==ClanTabs.Rank);
		}
	}
	
	//Update tab symbols
	private void UpdateTabs()
	{
        // The sound plays only on a real tab change, because the press handlers return early when
        // the tab is already current.
        SoundManager.PlaySFX("button_press");
		if(ChatSelected!=null && PackSelected!=null && RankSelected!=null)
		{
			ChatSelected.SetActive(_currentTab==ClanTabs.Chat);
			PackSelected.SetActive(_currentTab==ClanTabs.Pack);
			RankSelected.SetActive(_currentTab==ClanTabs.Rank);
		}
	}
}
