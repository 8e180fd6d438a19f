/*
 * Maps a placement's rewards onto the RewardView slots in order, hides unused slots, and labels
 * the prize with the first reward's localized text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlacementView : MonoBehaviour {

	public Text PlaceLabel;	
	public Image LargePrizeIcon; 
	public Text PrizeLabel;
	public int Rank;
	public List<RewardView> Rewards;

	public void InitFromPlacement(PlacementReward placement) {
		if(placement.Rewards != null) {
			if (Rewards != null) {
				for (int i=0; i<Rewards.Count; i++) {
					// With 3 slots and 2 rewards, slot 2 is hidden; rewards beyond the slot count
					// get no slot.
					if (i < placement.Rewards.Count) {
						Rewards [i].InitFromReward (placement.Rewards[i]);
					} else {
						Rewards[i].gameObject.SetActive(false);
					}
				}
			}
			if (PrizeLabel != null && placement.Rewards.Count > 0) {
				PrizeLabel.text = placement.Rewards[0].GetLocalization();
			}
		}
	}
}
