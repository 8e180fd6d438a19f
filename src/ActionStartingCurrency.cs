using UnityEngine;
using System.Collections.Generic;

public class ActionStartingCurrency : FSMBase
{
	/// <summary>
	/// OnEnter handler.
	/// </summary>	
	public override void OnEnter()
	{
		if (!PlayerState.HasValue("startHardAwarded"))
		{
			// The flag is set before the grant, so the starter gift goes out at most once per
			// player state.
			PlayerState.SetValue("startHardAwarded", 1);
			// centralized and bonus payload containing the starter gems
			List<RedeemableItem> items = RedeemableItem.Create(GameConfig.instance.FirstStartupGifts);
			PlayerState.AddGameBonus(items, "FirstStartup", false);
		}

		ExitState();
	}
}
