/*
 * Does-nothing ICrm: no trigger displays anything, both shown flags stay false, the sale time is
 * zero, and GuiEvent returns an event object this class never fires itself.
 */
using System;
using UnityEngine;
using gs;
using gs.crm;

public class StubCrm : ICrm {
	private LANVANIAEvent<CrmEventArgs> _event = new LANVANIAEvent<CrmEventArgs>();
	public LANVANIAEvent<CrmEventArgs> GuiEvent { get { return _event; } }
	public bool IsPopupShown { get { return false; } }
	public bool IsBadgeShown { get { return false; } }
	
	public bool CheckTrigger(string trigger, System.Action callback) { return false; }
	public void CheckWonLevelTrigger(int levelNumber) { }
	public void CheckLostLevelTrigger(int levelNumber) { }
	
	public void HideBadge() { }
	public void ShowSale() { }

	public TimeSpan SaleTimeRemaining() {
		return TimeSpan.Zero;
	}
	public void GrantPendingBonus(string id, string requestId, string sku) { }
}
