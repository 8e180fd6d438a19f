/*
 * Timer badge for a CRM sale: it is visible while the sale has time left, the label counts down
 * each tick, and a click shows the sale unless its popup is already up.
 */
using UnityEngine;

public class CrmSaleTimedBadgeController : EventBadgeController 
{
	/// <summary>
	/// Tracks visibility, so SetActive is called only when it flips.
	/// </summary>
	private bool _active;

	protected override void onTick(object param = null)
	{
		if(TimerLabel != null)
		{
			System.TimeSpan remaining = ServiceManager.CRM.SaleTimeRemaining();
			if(remaining.TotalSeconds > 0)
			{
				if(!_active)
				{
					gameObject.SetActive(true);
					_active = true;
				}
				TimerLabel.text = Util.GetTimerString(remaining);
			}
			else if (_active)
			{
				gameObject.SetActive(false);
				_active = false;
			}
		}
	}

	protected override void setVisible()
	{
		gameObject.SetActive(ServiceManager.CRM.SaleTimeRemaining().TotalSeconds > 0);
	}
	
	public override void OnClick()
	{
		if(ServiceManager.CRM.SaleTimeRemaining().TotalSeconds > 0 && !ServiceManager.CRM.IsPopupShown)
		{
			ServiceManager.CRM.ShowSale();
		}
	}
}
