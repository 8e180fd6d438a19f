/*
 * Shows a reward's icon and amount, filling any unset references from its own Image and a child
 * Text, and hides itself when given no reward.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardView : MonoBehaviour 
{
	public Image Icon;
	public Text Amount;
	[HideInInspector]
	public RedeemableItem Reward;

	public void InitFromReward(RedeemableItem reward)
	{
		Reward = reward;
		if (Icon == null)
		{
			Icon = GetComponent<Image>();
		}
		
		if (Amount == null)
		{
			Amount = GetComponentInChildren<Text>();
		}
		
		if( reward != null)
		{
			gameObject.SetActive(true);

			if( Icon != null )
			{
				Icon.sprite = reward.GetRewardSprite();
			}

			if( Amount != null )
			{
				Amount.text = reward.Amount.ToString();
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
