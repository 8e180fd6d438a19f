/*
 * Fills a row of reward icons and count labels for the player's current win streak. The whole
 * display is hidden when no streak is being recorded or when no rewards are given.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinStreakDisplayController : MonoBehaviour{

	
	[SerializeField]
	private Image[] StreakRewards;

	[SerializeField]
	private Text[] StreakAmounts;

	[SerializeField]
	private bool _isRightAligned;

	public void Init(int levelNumber)
	{
		if(WinStreakUtils.IsRecordingWinStreak){
			AnimalWinStreak activeWs = WinStreakUtils.GetActiveWinStreak();
			
			// If recording is on but there is no active streak, the display is left in whatever
			// state it already had.
			if(activeWs != null){
				int playerWins = PlayerState.GetWinStreak();
				
				CountablePregameItem[] rewards = activeWs.GetRewardsForStreak(playerWins);
				
				bool isRaceMode = LevelConfig.GetLevelType(levelNumber) == "race";
				
				
				Init(rewards, isRaceMode);
				
			}
		}else{
			this.gameObject.SetActive(false);
		}
	}

	public void Init(CountablePregameItem[] rewards,  bool isRaceMode)
	{
		if(rewards != null)
		{
			this.gameObject.SetActive(true);
			
			if(StreakRewards != null && StreakAmounts != null)
			{		
				// The number of slots used is the smallest of the three lengths. For example, 4
				// images, 3 labels and 5 rewards fill 3 slots.
				int rewardCount = Mathf.Min( Mathf.Min(StreakRewards.Length, rewards.Length), StreakAmounts.Length);
			
				for(int i = 0; i < rewardCount; i++)
				{

					string spriteName = PregameItemUtils.ToSpriteName(rewards[i].Item, rewards[i].Count, isRaceMode);
					
					if(!string.IsNullOrEmpty(spriteName)){
						Image img	= StreakRewards[i];
						img.gameObject.SetActive(true);;
						img.sprite =GameResourceManager.instance.LoadSprite(spriteName);
						
						
						Text amount = StreakAmounts[i];
						
						int itemCount = rewards[i].Count;
						// A count of 1 shows only the icon.
						if(itemCount > 1){
							amount.gameObject.SetActive(true);
							amount.text = itemCount.ToString();
						}else{
							amount.gameObject.SetActive(false);
						}
						
					}else{
						// An item with no sprite hides its label but leaves its image in its
						// previous state.
						StreakAmounts[i].gameObject.SetActive(false);
					}
				}
						
				// Slots past rewardCount are hidden so that rewards from an earlier call don't
				// stay on screen.
				for(int i = rewardCount; i < StreakRewards.Length; i++)
				{
					StreakRewards[i].gameObject.SetActive(false);
				}
				
				for(int i = rewardCount; i < StreakAmounts.Length; i++)
				{
					StreakAmounts[i].gameObject.SetActive(false);
				}
			
			}
			
			
		}else{
			this.gameObject.SetActive(false);
		}
	}
	
}
