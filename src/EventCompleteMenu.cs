/*
 * End-of-event reward popup that shows a chest and reveals up to three rewards. InitRewards points
 * the canvas at the UI camera, plays the open sound, starts loading the chest asynchronously,
 * fills the icon and label set that matches the reward count, and sets the title and info text.
 * Once the chest has spawned, OpenChest plays the open animation, shrinks and lowers the chest,
 * hides the description texts, and shows the matching reward icons and the okay button. With more
 * than three rewards no icons are filled or shown; with none, OpenChest does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;

public class EventCompleteMenu : MonoBehaviour {

	public Canvas MainCanvas;
	public Text DescText;
	public Button OkayButton;
	public Transform ChestLocator;

	public Text TitleText;
	public Text EventInfoText;
	
	public Image[] Rewards1Icons;
	public Text[] Rewards1Labels;
	
	public Image[] Rewards2Icons;
	public Text[] Rewards2Labels;
	
	public Image[] Rewards3Icons;
	public Text[] Rewards3Labels;
	
	private GameObject _chestObject;
	private Animator _chestAnim;

	/// <summary>
	/// _opened lets OpenChest run at most once. _rewardCount is set in LoadRewardInfo, picks the
	/// icon set to use, and must be above zero for the chest to open.
	/// </summary>
	private bool _opened = false;
	private int _rewardCount = 0;

	// ------------------------------------------- //
	// Public Methods
	// ------------------------------------------- //

	public void InitRewards(List<RedeemableItem> rewards, string title = "", string info = "") {

		// Use the UI camera
		if (MainCanvas != null) {
			MainCanvas.worldCamera = CameraManager.GetUICamera();
		}

		// Play popup sound
		SoundManager.PlaySFX("popup_open");
		
		// Chest
		LoadChest();

		LoadRewardInfo(rewards);
		
		if (TitleText != null) {
			TitleText.text = title;
		}
		
		if (EventInfoText != null) {
			EventInfoText.text = info;
		}
	}

	private void LoadRewardInfo(List<RedeemableItem> rewards) {
		if (rewards != null) {
			_rewardCount = rewards.Count;
			
			// Each count has its own set of slots; for example, two rewards fill Rewards2Icons[0]
			// and [1]. A count of zero or more than three falls to default and fills nothing.
			switch (_rewardCount) {
			case 1:	
				if (Rewards1Icons != null && Rewards1Labels != null &&
				    Rewards1Icons.Length > 0 && Rewards1Labels.Length > 0) {
					
					Rewards1Icons[0].sprite = rewards[0].GetRewardSprite();
					// A piggy bank reward shows the manager's last redeemed amount instead of the
					// item's Amount, and only the single-reward layout does this.
					if(rewards[0] is PiggyBankItem) {
						Rewards1Labels[0].text = PiggyBankManager.LastRedeemedAmount.ToString();
					} else {
						Rewards1Labels[0].text = rewards[0].Amount.ToString();
					}
					
				}
				break;
			case 2:
				if (Rewards2Icons != null && Rewards2Labels != null) {
					for (int i = 0; i < rewards.Count; i++) {
						if (i < Rewards2Icons.Length) {
							Rewards2Icons[i].sprite = rewards[i].GetRewardSprite();
						}
						if (i < Rewards2Labels.Length) {
							Rewards2Labels[i].text = rewards[i].Amount.ToString();
						}
					}
				}
				break;
			case 3:
				if (Rewards3Icons != null && Rewards3Labels != null) {
					for (int i = 0; i < rewards.Count; i++) {
						if (i < Rewards3Icons.Length) {
							Rewards3Icons[i].sprite = rewards[i].GetRewardSprite();
						}
						if (i < Rewards3Labels.Length) {
							Rewards3Labels[i].text = rewards[i].Amount.ToString();
						}
					}
				}
				break;
			default:
				Log.Warning(this, "Too many rewards for event chest open sequence");
				break;
			}
		}
	}
	
	private void LoadChest() {
		// The chest spawns once. _chestObject is set only inside the load callback, so OpenChest
		// has no effect until loading finishes.
		if(_chestObject == null){
			AssetLoader.Spawn<AssetLoader>(this.gameObject, "PfChestLow.prefab", delegate(GameObject chestObj){
				// this != null uses Unity's destroyed-object check, so a chest that arrives after
				// the menu is destroyed is ignored.
				if(chestObj != null && this != null){
					_chestObject = chestObj as GameObject;
					
					Util.SetLayerAll(_chestObject, LayerMask.NameToLayer("UI"));
					_chestObject.transform.SetParent(ChestLocator);
					Util.ResetTransformLocal(_chestObject);
					// The chest starts at zero scale and, after 0.2 s, tweens to full size with an
					// overshooting ease.
					_chestObject.transform.localScale = Vector3.zero;
					
					// Chest anim
					_chestAnim = _chestObject.GetComponentInChildren<Animator>();
					LeanTween.scale(_chestObject, Vector3.one, 0.5f).setDelay(0.2f).setEase(LeanTweenType.easeOutBack);
					PlayChestAnimation("Chest_Idle");
				}
			});
		}
	}

	private void PlayChestAnimation(string animName) {
		if (_chestAnim != null) {
			// The state is looked up on layer 0 before Play is called, and a missing state only
			// logs a warning.
			if (_chestAnim.HasState(0, Animator.StringToHash(animName))) {
				_chestAnim.Play(animName);
			} else {
				Log.Warning(this, "Animation stat not found " + animName + " for " + _chestAnim.gameObject.name); 
			}		
		}
	}
	
	public void OpenChest() {
		if (_rewardCount > 0 && _chestObject != null && !_opened) {
			_opened = true;
			SoundManager.PlaySFX("chest_open_common");
			PlayChestAnimation("Chest_Open");
			if(_chestObject != null){
				// Both tweens wait 1.3 s after the open animation starts, then scale the chest to
				// 0.8 and move it to local y -0.65 over 0.5 s.
				LeanTween.scale(_chestObject, Vector3.one * .8f, 0.5f).setDelay(1.3f).setEase(LeanTweenType.easeOutQuad);
				LeanTween.moveLocalY(_chestObject, -.65f, 0.5f).setDelay(1.3f).setEase(LeanTweenType.easeOutQuad);
			}

			if (DescText != null) {
				DescText.gameObject.SetActive(false);
			}
			
			if (EventInfoText != null) {
				EventInfoText.gameObject.SetActive(false);
			}
			
			switch (_rewardCount) {
			case 1:	
				if (Rewards1Icons != null && Rewards1Icons.Length > 0) {
					Rewards1Icons[0].gameObject.SetActive(true);
				}
				break;
			case 2:
				if (Rewards2Icons != null) {
					for (int i = 0; i < _rewardCount; i++) {
						if (i < Rewards2Icons.Length) {
							Rewards2Icons[i].gameObject.SetActive(true);
						}
					}
				}
				break;
			case 3:
				if (Rewards3Icons != null) {
					for (int i = 0; i < _rewardCount; i++) {
						if (i < Rewards3Icons.Length) {
							Rewards3Icons[i].gameObject.SetActive(true);
						}
					}
				}
				break;
			default:
				Log.Warning(this, "Too many rewards for event chest open sequence");
				break;
			}
			
			if (OkayButton != null) {
				OkayButton.gameObject.SetActive(true);
			}
		}
	}

	public void DismissPanel() {
		SoundManager.PlaySFX("popup_close");
		
		// Hide this panel.
		MenuManager.PopMenu(gameObject);
	}

	// ------------------------------------------- //
	// Event handlers
	// ------------------------------------------- //

	void OnDestroy() {
		// Cancels any tweens still pending on this object and on the spawned chest.
		LeanTween.cancel(this.gameObject);
		if(_chestObject != null){
			LeanTween.cancel(_chestObject.gameObject);
		}
	}
}
