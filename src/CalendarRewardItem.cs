/*
 * Sets up one calendar day cell from a day reward and two flags, choosing its title, background
 * color, check mark, glow and how the reward icons appear. The today flag takes precedence over
 * unlocked wherever both are tested. Init is the only entry point, and a null day reward leaves
 * the cell untouched.
 */
using Prime31;

using UnityEngine;
using UnityEngine.UI;

public class CalendarRewardItem : MonoBehaviour
{
	public Color LightBlueBG = new Color(0.5f, 1f, 1f);
	public Color BlueBG = new Color(0.5f, 1f, 1f);
	public Color GreenBG = new Color(0.73f, 0.215f, 1f);

	public Image BackgroundImage;
	public GameObject TodayBackground;
	public RectTransform InnerBGRT;

	public GameObject CheckMark;

	public GameObject Glow;
	
	public Image RewardImage;
	public Text TitleText;
	
	public RewardCluster RewardsCluster;

	private CalendarDayReward _reward;

	/// <summary>
	/// With both flags false, the cell shows the localized reward name, BlueBG and a hidden reward
	/// cluster.
	/// </summary>
	public void Init(CalendarDayReward dayReward, bool unlocked = false, bool today = false)
	{
		_reward = dayReward;

		if (_reward != null)
		{
			// Set title text
			if (TitleText != null)
			{
				if (today)
				{
					TitleText.text = Localizer.Key("today");
				}
				else
				{
					TitleText.text = Localizer.Key(_reward.Name);

					if (unlocked)
					{
						// Unlocked past days drop the title; the check mark set below marks them
						// instead.
						TitleText.gameObject.SetActive(false);
					}
				}
			}

			// Set background
			if (BackgroundImage != null && TodayBackground != null)
			{
				if (today)
				{
					BackgroundImage.color = GreenBG;
					TodayBackground.SetActive(true);

					if (Glow != null)
					{
						Glow.SetActive(true);
					}
				}
				else
				{
					if (unlocked)
					{
						if (InnerBGRT != null)
						{
							// A negative offsetMax pulls the inner background's top-right corner
							// inward by 2.1 units on each axis.
							InnerBGRT.offsetMax = new Vector2(-2.1f, -2.1f);
						}

						if (CheckMark != null)
						{
							CheckMark.SetActive(true);
						}

						BackgroundImage.color = LightBlueBG;
					}
					else
					{
						BackgroundImage.color = BlueBG;
					}

					TodayBackground.SetActive(false);
				}
			}

			// Loot icons
			var items = RedeemableItem.Create(_reward.Rewards);

			if (items != null)
			{
				RewardsCluster.Init(items);

				if (unlocked)
				{
					if (RewardImage != null)
					{
						RewardImage.gameObject.SetActive(false);
					}
				}
				else if (today)
				{
					// Today's cluster stays active but is scaled to zero, so it is invisible while
					// keeping its place.
					RewardsCluster.transform.localScale = Vector3.zero;
				}
				else
				{
					// Days that are neither today nor unlocked disable the cluster object
					// entirely.
					RewardsCluster.gameObject.SetActive(false);
				}
			}
		}
	}
}
