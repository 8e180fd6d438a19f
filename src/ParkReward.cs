/// <summary>
/// Timed park reward for one animal, keyed by the animal name. The reward definition is cached at
/// construction. The chest state and timer live in PlayerState under the name plus "ParkReward".
/// Redeem grants the items, marks the chest collected and restarts the timer that GetRewardTimeUtc
/// reads.
/// </summary>
public class ParkReward
{
	private string _animalName;
	private RewardContainer _rewardCache;
	public enum Validation
	{
		Error,
		NotConnected,
		Valid
	};

	public ParkReward (string animalName)
	{
		_animalName = animalName;
		_rewardCache = RewardContainer.GetReward(animalName);
	}

	public bool IsAvailable
	{
		get 
		{
			bool isAvailable = false;
			isAvailable = !PlayerState.HasChestBeenCollected(_animalName);
			return isAvailable;
		}
	}

	public long GetRewardTimeUtc
	{
		get 
		{
			long seconds = 0;
			if(_rewardCache != null)
			{
				// Stored timer plus duration. For example, a timer of 1000 and a duration of 3600
				// give 4600. Without a cached reward the result is 0.
				seconds = PlayerState.GetTimer(_animalName + "ParkReward") + _rewardCache.DurationSeconds;
			}
			return seconds;
		}
	}
	
	public long GetTotalSeconds
	{
		get
		{
			long seconds = 0;
			if(_rewardCache != null)
			{
				seconds = _rewardCache.DurationSeconds;
			}
			return seconds;
		}
	}

	public Validation Validate()
	{
		// Later checks overwrite earlier ones, so Error beats NotConnected when both apply.
		Validation validation = Validation.Valid;
		//	Prevent cheaters from pushing forward their wheel
		if(DeviceManager.instance == null || !DeviceManager.instance.IsConnectedToNetwork){validation = Validation.NotConnected;}
		if(!ServiceManager.M3AClient.IsClockValid)
		{
			ServiceManager.M3AClient.LogCheater("Potential cheater: ParkRecord Validate called when clock is not valid. {0}", GetRewardTimeUtc.ToString());
			validation = Validation.Error;
		};
		if (IsAvailable == false){validation = Validation.Error;}
		return validation;
	}
	
	public bool HasHearts()
	{
		bool isAvailable = false;
		// Fetches the reward again instead of using the cache, then looks for any item whose Id is
		// "Lives".
		RewardContainer rc = RewardContainer.GetReward(_animalName);
		if(rc != null)
		{
			for(int i = 0; i < rc.Items.Count; i++)
			{
				if(rc.Items[i] != null && rc.Items[i].Id == "Lives")
				{
					isAvailable = true;
					break;
				}
			}
		}
		return isAvailable;
	}

	public void Redeem()
	{
		if(_animalName != null)
		{
			RewardContainer rc = RewardContainer.GetReward(_animalName);
			// Nothing is granted if the chest is already collected or the reward yields no items.
			if (rc != null && IsAvailable)
			{
				System.Collections.Generic.List<RedeemableItem> items = RedeemableItem.Create(rc.Items);
				if(items != null && items.Count > 0)
				{
					PlayerState.AddGameBonus(items, _animalName + "ParkReward", false);
					PlayerState.ChestCollected(rc.Name);
					PlayerState.SetTimer(_animalName + "ParkReward");
					Log.Debug(this, "Redeemed " + rc.Name);
				}
			}
		}
	}
}
