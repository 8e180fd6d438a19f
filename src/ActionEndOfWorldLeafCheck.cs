/// <summary>
/// After a won game on or past the last level of an unfinished park, grants the missing leaves for
/// the remaining park tasks; a cost of 50 with a balance of 30 grants 20.
/// </summary>
public class ActionEndOfWorldLeafCheck : FSMBase
{
	public ActionEndOfWorldLeafCheck()
	{
	}

	public override void OnEnter()
	{
		if (GameManager.PostGameInfo.wonGame && GameManager.PostGameInfo.level >= TrackManager.LastLevel && SafariManager.CurrentData != null && !SafariManager.IsParkComplete(SafariManager.CurrentData.Name))
		{
			int costForRemainingParkTasks = SafariManager.GetCostForRemainingParkTasks();
			int balance = PlayerState.GetLeavesBalance();
			if (balance < costForRemainingParkTasks)
			{
				int difference = costForRemainingParkTasks - balance;
				PlayerState.AddGameBonus(new LeavesCurrencyItem(difference), "ActionEndOfWorldLeafCheck", false);
			}
		}
		ExitState();
	}
}
