/*
 * Drives the piggy bank badge on the map. It registers itself with StatusMenu, then on each world
 * TICK refreshes the countdown, fill meter, coin text, tier icon and the animator's full flag
 * while the bank is active. Start hides the badge when the bank is inactive, and IsActive may
 * start the bank timer the first time it is checked. PlayIntro opens the intro menu on the very
 * first call and plays the badge animation afterwards, while OnClick pushes the notify action. The
 * TICK handler is unregistered in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PiggyBankMapController : MonoBehaviour
{
	public GameObject NotifObject;
	public GameObject BadgeObject;
	public GameObject RevealFX;
	public Text TimerText;

	public Text CoinText;
	public Image FillMeter;

	public Image IconFull;
	public Image IconLarge;
	public Image IconMedium;
	public Image IconSmall;

	public Animator PiggyBankAnimator;
	private const string _animPiggyBankFull = "PiggyBankMapBadgeFull";
	private const string _animPiggyBankIntro = "PiggyBankMapBadgeIntro";
	private const string _animPiggyBankDefault = "Default";

	/// <summary>
	/// Cleared only once the intro animation has actually played, so PlayIntro retries it while the
	/// animator is missing or disabled.
	/// </summary>
	private bool _firstTime = true;
	private bool _isFull = false;

	private int coinCounter;
	/// <summary>
	/// Tier last shown by SetIcon, 0 to 3 as GetBankIndex returns, so images are toggled only when
	/// the tier changes.
	/// </summary>
	private int _currentIcon;

	public const string PLAYER_PIGGY_BANK_INTRO = "piggyBankIntroViewed";

	#region Monobehaviour
	private void Awake()
	{
	}

	// Use this for initialization
	private void Start()
	{
		if (StatusMenu.instance != null)
		{
			StatusMenu.instance.PiggyButton = this;
		}

		if (NotifObject != null)
		{
			NotifObject.SetActive(false);
		}
			
		// Cached so that LoadData sends BankFull to the animator only when the full state changes.
		_isFull = PiggyBankManager.IsFull();
		if ((PiggyBankAnimator != null) && PiggyBankAnimator.isActiveAndEnabled)
		{
			PiggyBankAnimator.SetBool("BankFull", _isFull);
		}

		// Fills the texts at once rather than waiting for the first tick.
		onTick();
		WorldEventManager.RegisterForEvent(WorldEventType.TICK, onTick);

		gameObject.SetActive(PiggyBankManager.IsActive());
	}

	public void PlayIntro()
	{
		// Persisted flag: the first call ever opens the intro menu, and every later call plays the
		// badge animation instead.
		if (!PlayerState.GetBool(PLAYER_PIGGY_BANK_INTRO))
		{
			GameManager.ActionFSM.PushNext(new ActionMenu("PiggyBankMenu", GameStateGroup.NONE));
			PlayerState.SetValue(PLAYER_PIGGY_BANK_INTRO, true);
		}
		else
		if (_firstTime)
		{
			if ((PiggyBankAnimator != null) && PiggyBankAnimator.isActiveAndEnabled)
			{
				PiggyBankAnimator.Play(_animPiggyBankIntro);
				_firstTime = false;
			}

			SoundManager.PlaySFX("new_task_notification", 0.5f);

			LoadData();
		}
	}
	#endregion

	#region Monobehaviour
	private void onTick(object param = null)
	{
		if (PiggyBankManager.IsActive())
		{
			LoadData();
		}
	}
	#endregion

	#region Public Methods

	private void LoadData()
	{
		if (TimerText != null)
		{
			long seconds = PiggyBankManager.TimeLeft();
			TimerText.text = Util.GetTimerString(TimeSpan.FromSeconds(seconds));
		}

		if (FillMeter != null)
		{
			float amount = ((float)PiggyBankManager.GetCoins() / (float)GameConfig.instance.PiggyBank.MaxCoins);
			FillMeter.fillAmount = amount;
		}

		if (CoinText != null)
		{
			if (!PiggyBankManager.IsFull())
			{
				coinCounter = PiggyBankManager.GetCoins();
				CoinText.text = coinCounter.ToString();

				// set the piggy bank art
				SetIcon(coinCounter);
			}
			else
			{
				CoinText.text = Localizer.Key("piggy_bank_coin_full");

				// set the piggy bank art
				SetIconFull();
			}

			// update the full status of the animator
			if(PiggyBankManager.IsFull() != _isFull && PiggyBankAnimator != null && PiggyBankAnimator.isActiveAndEnabled)
			{
				// Resent only when the state differs and the animator is usable; otherwise _isFull
				// stays stale and the next tick retries.
				_isFull = PiggyBankManager.IsFull();
				PiggyBankAnimator.SetBool("BankFull", _isFull);
			}
		}

		if (NotifObject != null)
		{
			NotifObject.SetActive(PiggyBankManager.IsFull());
		}
	}

	public void OnClick()
	{
		if (StatusMenu.instance != null && !StatusMenu.instance.EventBadgePressed)
		{
			StatusMenu.instance.EventBadgePressed = true;

			if (PiggyBankManager.IsActive())
			{
				// make sure it doesn't pop multiple menus if clicked quickly multiple times
				if (MenuManager.GetMenu("PiggyBankMenu") == null)
				{
					PiggyBankManager.ForceNotify();
					GameManager.ActionFSM.PushState(new ActionPiggyBankNotify(), true);
					// Clearing the cache makes the next LoadData send BankFull again if the bank
					// is still full.
					_isFull = false;
				}
			}
		}
	}

	#endregion

	#region Private Methods
	/// <summary>
	/// The tier comes from the coinCounter field, which LoadData sets just before SetIcon. With
	/// silver 100, gold 200 and max 300, 150 coins gives 1.
	/// </summary>
	private int GetBankIndex(int coins)
	{
		int bankIndex = 0;

		// show the status of the piggy bank piece:
		// 3. full
		// 2. gold threshold
		// 1. silver threshold
		// 0. default value

		if (coinCounter >= GameConfig.instance.PiggyBank.MaxCoins)
		{
			bankIndex = 3;
		}
		else if (coinCounter >= GameConfig.instance.PiggyBank.GoldThresholdAmount)
		{
			bankIndex = 2;
		}
		else if (coinCounter >= GameConfig.instance.PiggyBank.SilverThresholdAmount)
		{
			bankIndex = 1;
		}

		return bankIndex;
	}

	private void SetIcon(int coins)
	{
		int bankIndex = GetBankIndex(coins);

		if (bankIndex != _currentIcon)
		{
			_currentIcon = bankIndex;

			// Without all four images nothing is toggled, though _currentIcon is already updated.
			if (IconFull != null && IconLarge != null && IconMedium != null && IconSmall != null)
			{
				IconFull.gameObject.SetActive(false);
				IconLarge.gameObject.SetActive(false);
				IconMedium.gameObject.SetActive(false);
				IconSmall.gameObject.SetActive(false);

				switch (_currentIcon)
				{
				case 3:
					IconFull.gameObject.SetActive(true);
					break;
				case 2:
					IconLarge.gameObject.SetActive(true);
					break;
				case 1:
					IconMedium.gameObject.SetActive(true);
					break;
				default:
					IconSmall.gameObject.SetActive(true);
					break;
				}
			}
		}
	}

	private void SetIconFull()
	{
		if (IconFull != null && IconLarge != null && IconMedium != null && IconSmall != null)
		{
			IconFull.gameObject.SetActive(true);
			IconLarge.gameObject.SetActive(false);
			IconMedium.gameObject.SetActive(false);
			IconSmall.gameObject.SetActive(false);

			_currentIcon = 3;
		}
	}
	#endregion

	#region Cleanup
	private void OnDestroy()
	{
		WorldEventManager.UnRegisterForEvent(WorldEventType.TICK, onTick);
	}
	#endregion
}
