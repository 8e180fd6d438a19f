using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// First page of a collection event's tier rewards: the goal that was collected and how many.
/// </summary>
public class CollectionEventRewards1 : MonoBehaviour
{
    public Image GoalImage;
    public Text GoalAmountLabel;

    public void Init(CollectionTier tier)
    {
        if (tier != null && tier.Goal != null)
        {
            if (GoalImage != null)
            {
                GoalImage.sprite = tier.Goal.GetGoalSprite();
            }
            if (GoalAmountLabel != null)
            {
                GoalAmountLabel.text = tier.Goal.Amount.ToString();
            }
        }
    }
}
