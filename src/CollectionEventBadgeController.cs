/*
 * Badge for the active collection event. Each visibility check and tick fetches the event into
 * _evt again before the base class runs. Enabling the badge shows progress as "progress/amount"
 * with a matching bar fill. A click opens the event's intro dialog once, guarded by StatusMenu's
 * EventBadgePressed flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class CollectionEventBadgeController : EventBadgeController 
{
	public Text  ProgressText;
	public Image ProgressBar;

	protected override void setVisible()
	{
		_evt = ServiceManager.SocialEventsManager.GetActiveEvent<CollectionEvent>();
		base.setVisible();
	}

	protected override void registerForEvents()
	{
		WorldEventManager.RegisterForEvent(WorldEventType.COLLECTION_EVENT_CHANGED, onEventStatusChanged);
		base.registerForEvents();
	}
	
	protected override void onTick(object param = null)
	{
		_evt = ServiceManager.SocialEventsManager.GetActiveEvent<CollectionEvent>();
		base.onTick();
	}
	
	protected override void OnEnable()
	{		
		CollectionEvent currEvt = ServiceManager.SocialEventsManager.GetActiveEvent<CollectionEvent>();
		if(currEvt != null)
		{				
			if(currEvt.IsComplete())
			{
				ProgressText.text = "Complete";
			}				
			else
			{
				CollectionGoal goal = currEvt.GetActiveGoal();
				// A positive Amount keeps the division below from dividing by zero; a goal at 3 of
				// 10 shows "3/10" and fills the bar to 0.3.
				if (goal != null && goal.Amount > 0)
				{				
					if (ProgressText != null)
					{					
						ProgressText.text = goal.Progress + "/" + goal.Amount;
					}
						
					if (ProgressBar != null)
					{								
						ProgressBar.fillAmount = (float)goal.Progress / (float)goal.Amount;
					}				
				}
			}			
		}
		base.OnEnable();
	}

	public override void OnClick()
	{
		if (StatusMenu.instance != null && !StatusMenu.instance.EventBadgePressed)
		{
			// The flag is set before the dialog opens, so further clicks are ignored while it
			// stays set.
			StatusMenu.instance.EventBadgePressed = true;
			_evt = ServiceManager.SocialEventsManager.GetActiveEvent<CollectionEvent>();
			if(_evt != null)
			{
				_evt.ShowIntroDialog();
				GameManager.ActionFSM.PushChain(true);
			}
		}
	}

	protected override void OnDestroy()
	{
		WorldEventManager.UnRegisterForEvent(WorldEventType.COLLECTION_EVENT_CHANGED, onEventStatusChanged);		
		base.OnDestroy();
	}
}
