/*
 * CRM contract: trigger checks by name or by won or lost level number, badge and sale display, a
 * sale countdown, and granting pending bonuses by transaction, request and SKU.
 */
using System;
using UnityEngine;


public interface ICrm
{
	LANVANIAEvent<CrmEventArgs> GuiEvent { get; }
	bool IsPopupShown { get; }
	bool IsBadgeShown { get; }

	bool CheckTrigger(string trigger, Action callback);
	void CheckWonLevelTrigger(int levelNumber);
	void CheckLostLevelTrigger(int levelNumber);
	void HideBadge();
	void ShowSale();
	TimeSpan SaleTimeRemaining();
	void GrantPendingBonus(string transactionId, string requestId, string sku);
}
