/*
 * Popup for a progression event tier that shows its rewards, a chest model chosen by tier, and a
 * countdown. InitInfo points the canvas at the UI camera, subscribes to ticks, fills reward icons
 * from the tier's reward data and then spawns the chest asynchronously. The spawned chest is kept
 * so that DismissPanel can despawn it. ProgressionChest groups the icon, label and checkmark
 * references assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;

[Serializable]
public class ProgressionChest {
	public Image[] RewardIcons;
	public Text[] RewardLabels;
	public GameObject Checkmark;
}

public class EventProgressionChestMenu : MonoBehaviour {

	public Text TimerLabel;
	public Transform ChestTransform;
	public ProgressionChest Rewards;

	private GameObject _chest;

	public void InitInfo(PETier tier){
		Canvas c = GetComponentInChildren<Canvas>();
		if(c != null){
			c.worldCamera = CameraManager.GetUICamera();
		}

		SoundManager.PlaySFX("popup_open");

		// Register for events.
		WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);
		
		// Update timer text
		onTick();

		if(tier != null &&
		   Rewards != null &&
		   Rewards.RewardIcons != null && 
		   Rewards.RewardLabels != null && 
		   tier.Rewards.Count <= Rewards.RewardIcons.Length){

			for (int i = 0; i < tier.Rewards.Count; i++) {
				// Each reward entry is turned into a RedeemableItem to get its sprite and amount.
				RedeemableItem item = RedeemableItem.Create(tier.Rewards[i]);
				Rewards.RewardIcons[i].sprite = item.GetRewardSprite();
				Rewards.RewardIcons[i].gameObject.SetActive(true);

				if(i < Rewards.RewardLabels.Length){
					Rewards.RewardLabels[i].text = item.Amount.ToString();
				}
			}

		}

		loadChest(tier);
	}

	private void loadChest(PETier tier) {
		if (ChestTransform != null) {
			string prefab = ChestConfig.GetPrefabByTier(tier.Tier);
			AssetLoader.Spawn<AssetLoader>(this.gameObject, prefab, delegate(GameObject chestObj){
				if(chestObj != null && this != null){
					Util.SetLayerAll(chestObj, LayerMask.NameToLayer("UI"));
					chestObj.transform.SetParent(ChestTransform);
					chestObj.transform.localPosition = Vector3.zero;
					// The chest gets a fixed tilt, and its scale depends on the tier.
					chestObj.transform.localRotation = Quaternion.Euler(new Vector3(8f, 160f, -2f));
					chestObj.transform.localScale = Vector3.one * scaleForTier(tier.Tier);

					CardChestController cardC = chestObj.GetComponent<CardChestController>();
					if (cardC != null) {
						cardC.PlayIdleAnim();
						cardC.PlayChestIdleEffect();
					}

					_chest = chestObj;
				}
			});
		}
	}

	/// <summary>
	/// Tiers 1, 2 and 3 map to 60, 50 and 48; any other tier uses 1.
	/// </summary>
	private float scaleForTier(int tier) {
		float val = 1;
		if (tier == 1) val = 60;
		if (tier == 2) val = 50;
		if (tier == 3) val = 48;
		return val;
	}

	public void DismissPanel() {
		WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
		AssetLoader.Despawn(this.gameObject, _chest);
		MenuManager.PopMenu(gameObject);
	}

	public void PlayPressed() {
		// The state machine is cleared before dismissing, and the latest-level action is pushed
		// afterwards.
		GameManager.ActionFSM.PopAll();
		DismissPanel();
		GameManager.ActionFSM.PushState(new ActionStartLatestLevel());
	}

	private void onTick(object param = null){
		ProgressionEvent evt = ServiceManager.SocialEventsManager.GetActiveEvent<ProgressionEvent>() as ProgressionEvent;
		if(evt != null){
			TimeSpan timeLeft = evt.TimeLeft();
			setTimerLabel(timeLeft);
		}
	}
	
	private void setTimerLabel(TimeSpan timespan) {
		if(TimerLabel != null){
			TimerLabel.text = Util.GetTimerString((TimeSpan)timespan);
		}
	}
}
