/*
 * Shows a safari progress notice. On each enable it points the canvas at the UI camera and fills
 * both the portrait and landscape layouts with the same localized text and the player's last
 * safari icon. Dismiss does nothing until one second after the notice is shown.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class SafariAchievementController : BaseMenuController
{
	public Canvas MainCanvas;

	public Animator MainAnim;

	[Header("Portrait")]
	public Text PortraitDescText;
	public Image PortraitIconImage;

	[Header("Landscape")]
	public Text LandscapeDescText;
	public Image LandscapeIconImage;

	private bool _canDismiss = false;

	private const string _hideAnim = "SafariAchievementHide";
	// Use this for initialization
	void OnEnable()
	{
		if(MainCanvas != null)
		{
			MainCanvas.worldCamera = CameraManager.GetUICamera();
		}

		ShowUpgrade();
	}

	void ShowUpgrade() 
	{
		if(PortraitDescText != null)
		{
			PortraitDescText.text = Localizer.Key("safari_progress");
		}
			
		if(LandscapeDescText != null)
		{
			LandscapeDescText.text = Localizer.Key("safari_progress");
		}

		if(PortraitIconImage != null)
		{
			PortraitIconImage.sprite = GameResourceManager.instance.LoadSprite(PlayerState.GetLastSafariIcon());			
		}
			
		if(LandscapeIconImage != null)
		{
			LandscapeIconImage.sprite = GameResourceManager.instance.LoadSprite(PlayerState.GetLastSafariIcon());			
		}

		// Until this fires, Dismiss is ignored, so a tap while the notice is appearing can't close
		// it at once.
		LeanTween.delayedCall(this.gameObject, 1.0f, ()=>
		{
			_canDismiss = true;
		});
	}

	private string getIconFromRewards(AchievementReward[] rewards, string aID)
	{
		string iconPath = null;

		if(rewards != null)
		{
			var worlds = SafariConfig.instance.WorldList;

			for(int i = 0; i < rewards.Length && iconPath == null; ++i)
			{
				var reward = rewards[i];
				if(reward.Type == UnlockAwardType.Animal)
				{
					for(int j = 0; j < worlds.Count && iconPath == null; ++j)
					{
						var world = worlds[j];
						var nodes = world.UnlockNodes;
						for(int k = 0; k < nodes.Count && iconPath == null; ++k)
						{
							if(nodes[k].UniqueID == aID)
							{
								iconPath = world.IconPath;
								
							}
						}
						
					}

				}
			}
		}

		return iconPath;
	}

	private void setIcon(string iconPath)
	{
		if(PortraitIconImage != null && LandscapeIconImage != null)
		{
			
		}
	}
	
	public void Dismiss()
	{
		if(_canDismiss)
		{
			if(MainAnim != null)
			{
				//this is just to make sure all the listeners are called in time
				MainAnim.Play(_hideAnim);
			}
			// The half-second delay leaves time for the hide animation to play before the object
			// goes. Destroy is still called when there is no Animator.
			Destroy(this.gameObject, 0.5f);
		}                
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Cancels the pending call that enables dismissal, in case the object is destroyed within
		// its first second.
		LeanTween.cancel(this.gameObject);
	}

}
