/*
 * Popup showing the player's current win streak with their favorite animal. Init looks up the
 * animal's data. LoadStreak then sizes a cloud to the streak's rewards, labels the win count and
 * fills the reward icons, while LoadAnimal spawns the animal model asynchronously. Pressing the
 * item toggles a speech bubble listing the rewards; its text is built once from the list that
 * PopulateRewards fills.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class WinStreakInProgressMenu : AcceptDeclineController
{
	public GameObject CloudObject;
	public Transform AnimalParent;
	public GameObject BubbleParent;
	public Text BubbleText;
	public Text WinsLabel;
	
	private List<CountablePregameItem> _rewards = new List<CountablePregameItem>();
	private AnimalData _data;
	private GameObject _animalObject;
	private bool _infoLoaded;
	/// <summary>
	/// Static, so the size mismatch warning is logged at most once across all instances.
	/// </summary>
	private static bool _isWarned;

	public override void Init(Action acceptCallback, Action declineCallback = null, string txt = "")
	{
		base.Init(acceptCallback, declineCallback, txt);
        SoundManager.PlaySFX("popup_open");

		if (AnimalConfig.instance != null)
		{
			// Both loaders below do nothing while _data is null, as when AnimalConfig.instance is
			// missing or the lookup returns null.
			_data = AnimalConfig.instance.GetAnimal(PlayerState.GetFavoriteCreature());
		}
		LoadStreak();
		LoadAnimal();
	}

	public void ItemPressed()
	{
		if (_rewards != null && BubbleParent != null && BubbleText != null)
		{
            SoundManager.PlaySFX("button_press");
            SoundManager.PlaySFX("upgrade_available");
            // The text is built on the first press only, as the reward titles joined by ", ";
            // later presses reuse it, and OnDestroy resets the flag.
            if (_infoLoaded == false)
            {
                string bubbleString = string.Empty;
                for (int i = 0; i < _rewards.Count; i++ )
                {
                    if(i > 0)
                    {
                        bubbleString += ", ";
                    }
                    bubbleString += PregameItemUtils.ToItemTitle(_rewards[i].Item, _rewards[i].Count);
                }
                BubbleText.text = bubbleString;
                _infoLoaded = true;
            }

            // A visible bubble shrinks and is then deactivated in the completion callback, which
            // checks BubbleParent again because it runs later. A hidden bubble is shown at zero
            // scale and grown.
            if (BubbleParent.activeInHierarchy)
            {
                LeanTween.scale(BubbleParent, Vector3.zero, 0.15f).setEase(LeanTweenType.easeInBack).setOnComplete(()=>
                    {
                        if (BubbleParent != null)
                        {
                            BubbleParent.SetActive(false);
                        }
                    });
            }
            else
            {
                BubbleParent.SetActive(true);
                BubbleParent.transform.localScale = Vector3.zero;
                // The target scale is negative on x and y, so the bubble appears flipped on both
                // axes.
                LeanTween.scale(BubbleParent, new Vector3(-1.0f, -1.0f, 1.0f), 0.3f).setEase(LeanTweenType.easeOutBack);
            }
            
		}
	}

	public void LoadStreak()
	{
		if (_data != null)
		{
            // Cleared so that repeated calls don't stack rewards in the list.
            _rewards.Clear();
            int wins = PlayerState.GetWinStreak();
            AnimalWinStreak data = WinStreakUtils.GetActiveWinStreak();
            // Nothing below runs without an active streak, a cloud object and the animal's streak
            // data; the cloud size, label and icons then stay as they were.
            if (data   != null &&
				CloudObject != null &&
				_data.WinStreak != null)
			{
				SpriteArrayObject spriteArray = CloudObject.GetComponent<SpriteArrayObject>();
                CountablePregameItem[] rewards = _data.WinStreak.GetRewardsForStreak(wins);
				float rewardCount = rewards != null ? rewards.Length : 0;

				/* Resize Cloud Background */
				float width = 0.0f;
				Transform SpriteBack = CloudObject.transform.GetChild(0);
				if (SpriteBack != null)
				{
					RectTransform spriteRect = SpriteBack.GetComponent<RectTransform>();
					if (spriteRect != null)
					{
						// Width grows 15 units per reward from a base of 10, so 3 rewards give 55
						// and no rewards give 10.
						width = 10 + rewardCount * 15;
						spriteRect.sizeDelta = new Vector2(width, spriteRect.sizeDelta.y);
					}
				}

                if (WinsLabel != null)
                {
                    string winsString = Localizer.Key("win_streak_win", wins.ToString());
                    // One win and zero wins both use the singular key; only counts above one use
                    // the plural key.
                    if (wins > 1)
                    {
                        winsString = Localizer.Key("win_streak_wins", wins.ToString());
                    }
                    WinsLabel.text = winsString;
                }

				if (spriteArray != null && rewards != null && rewards.Length > 0)
				{
					PopulateRewards(spriteArray, rewards);
				}
			}
		}
	}

	public void LoadAnimal()
	{
		if (_data != null && !string.IsNullOrEmpty(_data.PrefabName))
		{
			// Spawn completes later; the callback checks this != null, which Unity's overloaded
			// comparison makes false once the menu is destroyed.
			AssetLoader.Spawn<AssetLoader>(gameObject, _data.PrefabName, delegate(GameObject animObj)
			{
				if (animObj != null && this != null)
				{
					_animalObject = animObj;
					_animalObject.transform.SetParent(AnimalParent);
					Util.SetLayerAll(_animalObject, LayerMask.NameToLayer("UI"));
					Util.ResetTransformLocal(_animalObject);

					AnimalController anim = _animalObject.GetComponent<AnimalController>();
					if (anim != null)
					{
						anim.UpdateAppearance(_data.Name);
						anim.SetOrthographicMaterials();
					}
				}
			});
		}
	}

	private void PopulateRewards (SpriteArrayObject spriteArray, CountablePregameItem[] rewards)
	{
		// The mismatch is only logged. Only the first min(rewards, icons) pairs are used, so 4
		// rewards with 3 icons drop the fourth.
		if (rewards.Length != spriteArray.Icons.Length && !_isWarned)
		{
			_isWarned = true;
			Log.Warning(typeof(AnimalStreakItem), "Warning: Rewards length does not match number of sprite icons");
		}

		int count = Mathf.Min(rewards.Length, spriteArray.Icons.Length);

		for (int i = 0; i < count; ++i)
		{
            CountablePregameItem rewardItem = rewards[i];
			string iconSpriteName = PregameItemUtils.ToSpriteName(rewardItem.Item, rewardItem.Count, false);
			// An empty sprite name skips the icon, but the reward still goes into _rewards for the
			// bubble text.
			if (!string.IsNullOrEmpty(iconSpriteName) && i < spriteArray.Icons.Length && i < rewards.Length)
			{
                spriteArray.Icons[i].gameObject.name = rewards[i].Item.ToString();
				spriteArray.Icons[i].gameObject.SetActive(true);
				spriteArray.Icons[i].sprite = GameResourceManager.instance.LoadSprite(iconSpriteName);
				PositionSprite(spriteArray.Icons[i], i, count);
			}
            _rewards.Add(rewardItem);
		}
	}

	/// <summary>
	/// Fixed positions for one to four icons, each set spaced about 15 units apart at y -2; any
	/// other count leaves the icon where it is.
	/// </summary>
	private void PositionSprite (Image image, int index, int max)
	{
		if (image != null)
		{
			if (max == 1)
			{
				if (index == 0)
				{
					image.rectTransform.localPosition = new Vector3(-0.2f, -2.0f, 0.0f);
				}
			}
			if (max == 2)
			{
				if (index == 0)
				{
					image.rectTransform.localPosition = new Vector3(-6.0f, -2.0f, 0.0f);
				}
				else if (index == 1)
				{
					image.rectTransform.localPosition = new Vector3(9.0f, -2.0f, 0.0f);
				}
			}
			else if (max == 3)
			{
				if (index == 0)
				{
					image.rectTransform.localPosition = new Vector3(-14.0f, -2.0f, 0.0f);
				}
				else if (index == 1)
				{
					image.rectTransform.localPosition = new Vector3(1.0f, -2.0f, 0.0f);
				}
				else if (index == 2)
				{
					image.rectTransform.localPosition = new Vector3(16.0f, -2.0f, 0.0f);
				}
			}
			else if (max == 4)
			{
				if (index == 0)
				{
					image.rectTransform.localPosition = new Vector3(-19.0f, -2.0f, 0.0f);
				}
				else if (index == 1)
				{
					image.rectTransform.localPosition = new Vector3(-4.0f, -2.0f, 0.0f);
				}
				else if (index == 2)
				{
					image.rectTransform.localPosition = new Vector3(10.5f, -2.0f, 0.0f);
				}
				else if (index == 3)
				{
					image.rectTransform.localPosition = new Vector3(25.0f, -2.0f, 0.0f);
				}
			}
		}
	}

	private void OnDestroy()
	{
		// Resets the bubble text cache; the static warning flag stays set.
		_infoLoaded = false;
		if (BubbleParent != null )
        {
            // Cancels bubble tweens so that no completion callback runs against a destroyed
            // bubble.
            LeanTween.cancel(BubbleParent);
        }
	}
}
