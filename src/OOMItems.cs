/*
 * Lays out a row of top-panel items, showing each one only when its condition holds, and sizes the
 * panel to fit. InitTopPanelItems starts at x = -30 and moves 60 units left for each item it
 * shows, and staggers their pop-in by 0.4 seconds starting at 0.8, passing both values to each
 * item's Init; hidden items take no slot. ShowCross and Show pass visibility through to the items
 * and the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class OOMItems : MonoBehaviour
{
    public RectTransform TopPanel;
    public OOMWinstreakItem WinstreakItem;
    public OOMLifeItem LifeItem;
    public OOMCollectionItem CollectionItem;
    public OOMPiggyItem PiggyItem;

    private const float _topPanelItemWidth = 50f;
    private const float _topPanelItemSpacing = 10f;

    public void InitTopPanelItems()
    {
        if (TopPanel != null)
        {
            int itemCount = 0;

            // With a win streak and no happy hour event, the win streak item gets x -30 and delay
            // 0.8, and the life item gets x -90 and delay 1.2.
            float xPos = -30f;
            float animDelayIncreaseStep = 0.4f;
            float currentDelay = 0.8f;

            if (WinstreakItem != null)
            {
                bool hasWinStreak = PlayerState.GetWinStreak() > 0;
                if (hasWinStreak)
                {
                    WinstreakItem.Init(xPos, currentDelay);
                    xPos += -(_topPanelItemWidth + _topPanelItemSpacing);
                    ++itemCount;
                    currentDelay += animDelayIncreaseStep;
                }
                else
                {
                    WinstreakItem.gameObject.SetActive(false);
                }
            }
            if (LifeItem != null)
            {
			
				// The life item is hidden while a happy hour event is active.
				bool isOpenLivesHappyHour = ServiceManager.SocialEventsManager.GetActiveEvent<HappyHourEvent>() != null;	
				if (isOpenLivesHappyHour)
				{
				    LifeItem.gameObject.SetActive(false);
				}
				else
				{
				    LifeItem.Init(xPos, currentDelay);
				    xPos += -(_topPanelItemWidth + _topPanelItemSpacing);
				    ++itemCount;
				    currentDelay += animDelayIncreaseStep;
				}
            }
            if (CollectionItem != null)
            {
                CollectionEvent collectionEvent = ServiceManager.SocialEventsManager.GetActiveEvent<CollectionEvent>();
                // Needs both an active collection event and an active goal; the goal's amount and
                // sprite go to the item along with the event's level progress.
                if (collectionEvent != null && collectionEvent.GetActiveGoal() != null)
                {
                    CollectionItem.Init(xPos, collectionEvent.LevelProgress,
                                        collectionEvent.GetActiveGoal().Amount, collectionEvent.GetActiveGoal().GetGoalSprite(),
                                        currentDelay);
                    xPos += -(_topPanelItemWidth + _topPanelItemSpacing);
                    ++itemCount;
                    currentDelay += animDelayIncreaseStep;
                }
                else
                {
                    CollectionItem.gameObject.SetActive(false);
                }
            }
            if (PiggyItem != null)
            {
                // The piggy item is hidden here and is not counted in the panel width.
                PiggyItem.gameObject.SetActive(false);
            }

            // Width is itemCount × (50 + 10), so three items give 180 and none gives 0; the height
            // is kept.
            TopPanel.sizeDelta = new Vector2(itemCount * _topPanelItemWidth + _topPanelItemSpacing * itemCount, TopPanel.sizeDelta.y);

        }



    }

    public void ShowCross(bool show)
    {
        if (CollectionItem != null)
        {
            CollectionItem.ShowCross(show);
        }
        if (LifeItem != null)
        {
            LifeItem.ShowCross(show);
        }
        if (WinstreakItem != null)
        {
            WinstreakItem.ShowCross(show);
        }
        if (PiggyItem != null)
        {
            PiggyItem.ShowCross(show);
        }
    }

    public void Show(bool show)
    {
        if (TopPanel != null)
        {
            TopPanel.gameObject.SetActive(show);
        }
    }


}
