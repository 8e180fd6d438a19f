public static class PiggyBankManager
{
	public const string PLAYER_PIGGY_BANK_COINS = "piggyBank";
	public const string PLAYER_PIGGY_BANK_TIMER = "piggyBankTimer"; //  time from which timer starts from
	public const string PLAYER_PIGGY_BANK_NOTED_TIME = "piggyBankNote";
	public const string PLAYER_PIGGY_BANK_NOTED_FULL = "piggyBankFull"; //  player has been notified and is still full
	public const string PLAYER_PIGGY_BANK_NOTED_GOLD = "piggyBankGold"; //  player has been notified and crossed gold level

	/// <summary>
	/// The bank's look by how full it is.
	/// </summary>
	public enum PigBankSize
	{
		SMALL,
		MEDIUM,
		LARGE,
		FULL
	}

	private static bool _forceNotify = false;

	public static int LastRedeemedAmount = 0;

	// ***********************************
	// HELPER METHODS (STATIC METHODS)
	// ***********************************

	public static bool IsActive(bool fromPostGame = false)
	{
		bool active = false;

		if (!fromPostGame)
		{
			// predictable availability, regardless if player is already completed next available world level
			active = (GameConfig.instance.PiggyBank.Active && PlayerState.MaxLevelCompleted >= GameConfig.instance.PiggyBank.MinLevelCompleted);
		}
		else
		{
			// if they finished post level unlock, we want them to start the bank if they are past that minimum
			// it shows up on home screen the next time they open or when they navigate to the menu map
			active = (GameConfig.instance.PiggyBank.Active && PlayerState.MaxLevelCompleted > GameConfig.instance.PiggyBank.MinLevelCompleted);
		}

		// start the bank timer if it's never been done before
		if (active && PlayerState.GetLong(PLAYER_PIGGY_BANK_TIMER) == 0)
		{
			ResetBank();
			ForceNotify();

			// log when a player starts the timer for the first time
			ServiceManager.Analytics.PiggyBankStart();
		}
		return active;
	}

	public static void ForceNotify()
	{
		_forceNotify = true;
	}

	public static void ResetNotify()
	{
		PlayerState.SetValue(PLAYER_PIGGY_BANK_NOTED_FULL, false);
		PlayerState.SetValue(PLAYER_PIGGY_BANK_NOTED_GOLD, false);
	}

	public static bool ShouldNotify(bool peek = false)
	{
		bool notify = false;

		if (IsActive())
		{
			// Force notify is used when user click back and forth the menu
			notify = _forceNotify;
			if (!notify)
			{
				// Full is checked before gold, so a bank crossing both at once only sets the full
				// flag on this call.
				if ((IsFull()) && !PlayerState.GetBool(PLAYER_PIGGY_BANK_NOTED_FULL))
				{
					notify = true;
					// With peek set, nothing is written, so the same notice can be reported again
					// later.
					if (!peek) PlayerState.SetValue(PLAYER_PIGGY_BANK_NOTED_FULL, true);
				}
				else if ((GetCoins() >= GameConfig.instance.PiggyBank.GoldThresholdAmount) && !PlayerState.GetBool(PLAYER_PIGGY_BANK_NOTED_GOLD))
				{
					notify = true;
					if (!peek) PlayerState.SetValue(PLAYER_PIGGY_BANK_NOTED_GOLD, true);
				}

				if (notify && !_forceNotify)
				{
					// log when a player notices the hint
					ServiceManager.Analytics.PiggyBankUpdate();
				}
			}
		}

		// The force flag survives a peek and is cleared by the next real call, even when the bank
		// is inactive.
		if(!peek)_forceNotify = false;

		return notify;
	}

	public static int GetCoins()
	{
		return PlayerState.GetInt(PLAYER_PIGGY_BANK_COINS);
	}

	public static void ResetBank()
	{
		// Passing zero stamps the current UTC time, so every reset restarts the countdown.
		SetTimer(0);
		SetCoins(GameConfig.instance.PiggyBank.StartingCoins);
		ResetNotify();
	}

	public static int AddCoins(int addAmount)
	{
		int amount = GetCoins();
		// Clamped at zero so a bank already over MaxCoins never loses coins; returns the amount
		// actually added.
		int diff = UnityEngine.Mathf.Max(0, GameConfig.instance.PiggyBank.MaxCoins - amount);
		int result = UnityEngine.Mathf.Min(addAmount, diff);

		if (result > 0 )
		{
			PlayerState.SetValue(PLAYER_PIGGY_BANK_COINS, amount + result);
		}

		return result;
	}

	public static void SetCoins(int setAmount)
	{
		PlayerState.SetValue(PLAYER_PIGGY_BANK_COINS, setAmount);
	}

	public static bool IsFull()
	{
		return GetCoins() >= GameConfig.instance.PiggyBank.MaxCoins;
	}
	public static bool IsLapsed()
	{
		// Strictly greater than the duration, so the exact boundary second still counts as
		// running.
		return Util.GetUTCSeconds() - GetTimerStart() > GameConfig.instance.PiggyBank.TimerDurationSeconds;
	}

	public static long SetTimer(long setTime = 0)
	{
		if (setTime == 0)
		{
			setTime = Util.GetUTCSeconds();
		}

		PlayerState.SetValue(PLAYER_PIGGY_BANK_TIMER, setTime);
		return setTime;
	}

	public static long GetTimerStart()
	{
		long setTime = PlayerState.GetLong(PLAYER_PIGGY_BANK_TIMER);
		if (setTime == 0)
		{
			// A missing start time is filled in lazily, which writes player state as a side effect
			// of reading.
			setTime = SetTimer();
		}
		return setTime;
	}

	public static long TimeLeft()
	{
		// The countdown wraps every TimerDurationSeconds, e.g. duration 3600 and 4000 s elapsed
		// gives 3200 left. With a zero duration the value is always zero.
		long diff = GameConfig.instance.PiggyBank.TimerDurationSeconds;
		long seconds = Util.GetUTCSeconds() - GetTimerStart();
		long modulus = 0;

		if (diff > 0)
			modulus = seconds % diff;

		return diff - modulus;
	}

	public static int GetCoinsForStars(int totalStars, int newStars, bool isHard)
	{
		PiggyBankConfig pbc = GameConfig.instance.PiggyBank;

		int result = 0;
		// Counts down from the new total, one per new star. Going from 1 to 3 stars (totalStars 3,
		// newStars 2) pays 3Star plus 2Star. Totals outside 1..3 add nothing.
		for(int i = 0; i < newStars; i++)
		{
			int newStarsTotal = totalStars - i;
			if(isHard)
			{
				if (newStarsTotal == 3 ) result += pbc.Hard3Star;
				else if (newStarsTotal == 2 ) result += pbc.Hard2Star;
				else if (newStarsTotal == 1 ) result += pbc.Hard1Star;
			}
			else
			{
				if (newStarsTotal == 3 ) result += pbc.Normal3Star;
				else if (newStarsTotal == 2 ) result += pbc.Normal2Star;
				else if (newStarsTotal == 1 ) result += pbc.Normal1Star;
			}
		}

		return result;
	}

	public static string GetCoinsString(int amount)
	{
		string text = null;

		int coinsAmount = amount;
		if (coinsAmount >= GameConfig.instance.PiggyBank.MaxCoins)
		{
			text = Localizer.Key("piggy_bank_coin_full");
		}
		else
		{
			text = coinsAmount.ToString();
		}

		return text;
	}
		
	public static bool CanPurchase()
	{
		return GetCoins() >= GameConfig.instance.PiggyBank.MinCoinPurchase;
	}

	public static void PurchaseBank(RedeemableItem piggyItem)
	{
		if(piggyItem != null && piggyItem is PiggyBankItem)
		{
			// Stored before the reset so the follow-up menu can show the amount redeemed.
			LastRedeemedAmount = GetCoins();
			PlayerState.AddHardCurrency(LastRedeemedAmount, false);
			ResetBank();

			// On the board the menu goes to the front of the queue; elsewhere the HUD is hidden
			// for the menu and restored afterwards as one chain.
			if (GameManager.State == GameState.BOARD)
			{
				GameManager.ActionFSM.PushNext(new ActionOpenPiggyMenu(LastRedeemedAmount, GameStateGroup.WORLD));
			}
			else
			{
				GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.NONE));
				GameManager.ActionFSM.Chain(new ActionOpenPiggyMenu(LastRedeemedAmount, GameStateGroup.WORLD));
				GameManager.ActionFSM.Chain(new ActionSetHUDState(HUDState.ALL));
				GameManager.ActionFSM.PushChainNext();
			}
		}
	}
}
