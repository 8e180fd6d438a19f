/*
 * Manages in-level boosters. It builds a BoosterGameModel for each configured definition, pairs
 * each with a menu view, and tracks which one the player has selected. Selecting a view dims the
 * camera and blocks swaps; tapping a qualifying tile then applies the booster to the Board and
 * consumes it one second later. Board state changes set the views' ready state, and the static
 * instance points to the most recently awakened controller. RegisterForEvents must be called after
 * Board is assigned, and UnRegister runs on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoosterController : MonoBehaviour
{
	public static BoosterController instance;

	[SerializeField]
	private PowerupMenuObject[] _views;

	[SerializeField]
	private BoosterGameModel[] _boosters;

	private bool _usingBooster;

	public bool IsReady;

	public BoosterGameModel SelectedBooster;

	/// <summary>
	/// Events are created in Awake, so listeners should not register earlier than that.
	/// </summary>
	public LANVANIAEvent<BoosterType> BoosterSelectedEvent { get; private set; }

	public LANVANIAEvent<BoosterType> BoosterDeselectedEvent { get; private set; }

	public LANVANIAEvent<BoosterType, int, int> BoosterActivatedEvent { get; private set; }

	public LANVANIAEvent<BoosterType> BoosterUsedEvent { get; private set; }

	public BoardModel Board { get; set; }

	public Transform EffectSource { get; set; }

	private void Awake()
	{
		instance = this;
		SelectedBooster = null;
		BoosterSelectedEvent = new LANVANIAEvent<BoosterType>();
		BoosterDeselectedEvent = new LANVANIAEvent<BoosterType>();
		BoosterActivatedEvent = new LANVANIAEvent<BoosterType, int, int>();
		BoosterUsedEvent = new LANVANIAEvent<BoosterType>();
	}

	/// <summary>
	/// View i is bound to definition i, so views must be ordered like GameConfig's booster list;
	/// the assert checks only that the counts match. IsReady marks the end of this setup.
	/// </summary>
	private void Start()
	{
		List<BoosterDefinition> boosters = GameConfig.instance.Boosters;
		_boosters = new BoosterGameModel[boosters.Count];
		Assert.That(_boosters.Length == _views.Length, "Booster defs dont match number of booster views");
		for (int i = 0; i < boosters.Count; i++)
		{
			_boosters[i] = new BoosterGameModel(boosters[i]);
			_views[i].InitFromBoosterModel(_boosters[i]);
			_views[i].BoosterSelectedEvent.Register(onBoosterSelected);
			_views[i].BoosterDeselectedEvent.Register(onBoosterDeselected);
		}
		updateBoosterAwards();
		IsReady = true;
	}

	private void updateBoosterAwards()
	{
		BoosterGameModel[] boosters = _boosters;
		foreach (BoosterGameModel boosterGameModel in boosters)
		{
			if (boosterGameModel != null)
			{
				boosterGameModel.tryGiveOneTimeAward();
			}
		}
	}

	public bool CanUseBooster()
	{
		// Requires a selection, no booster still within its one-second delay, and a board that
		// allows selection.
		bool result = SelectedBooster != null && !_usingBooster && CanSelectBooster();
		return result;
	}

	public bool CanSelectBooster()
	{
		// Selection needs a board awaiting a move in the BOARD game state, plus either the
		// tutorial startup step or a playable top state.
		bool result = Board != null && Board.MyState == BoardModel.BoardState.AWAITING_MOVE && GameManager.State == GameState.BOARD && (BoardStartupManager.GetState() == BoardStartupManager.BoardStartupState.SHOW_TUTORIAL || Board.TopState == BoardModel.TopBoardState.PLAYABLE);
		return result;
	}

	public void RegisterForEvents()
	{
		if (Board != null)
		{
			Board.RegisterForBoardStateChangeEvent(OnBoardStateChanged);
		}
	}

	/// <summary>
	/// Base checks reject missing, inactive, interaction-disabled or out-of-range tiles. Example: a
	/// ROCKET on an empty tile with gold is allowed because the gold check runs last and overrides
	/// earlier refusals; CROSS accepts any tile that passes the base checks.
	/// </summary>
	private bool canUseBoosterOnTile(BoosterType boosterType, TileModel tm)
	{
		bool result = true;
		if (tm == null || !tm.Active || tm.IsInteractionDisabled || !Board.IsActiveRange(tm.X, tm.Y))
		{
			result = false;
		}
		else
		{
			BlockModel blockModel = tm.SwappableBlock();
			if (boosterType == BoosterType.RAINBOW)
			{
				if (blockModel == null || !blockModel.Matchable || tm.HasCage())
				{
					result = false;
				}
			}
			else if (boosterType == BoosterType.ROCKET)
			{
				if (blockModel != null && blockModel.Type == BlockTypes.RAINBOW && !tm.HasCage())
				{
					result = false;
				}
				if (blockModel == null && tm.GetStationaryBlock() == null)
				{
					result = false;
				}
				if (tm.HasGold())
				{
					result = true;
				}
			}
			else if (boosterType == BoosterType.CROSS)
			{
			}
		}
		return result;
	}

	public void DisableBoosterCounterAutoUpdate(BoosterType booster)
	{
		PowerupMenuObject view = GetView(booster);
		if (view != null)
		{
			view.AutoUpdate = false;
		}
	}

	/// <summary>
	/// Does the same as disabling auto update, and also flags the view for the out-of-moves extra
	/// reward.
	/// </summary>
	public void DisableUpdateOutOfMovesCounterReward(BoosterType booster)
	{
		PowerupMenuObject view = GetView(booster);
		if (view != null)
		{
			view.AutoUpdate = false;
			view.OutOfMovesExtraReward = true;
		}
	}

	/// <summary>
	/// A refused tile gets ApplyBoosterFailAt instead; without a selection or board nothing
	/// happens.
	/// </summary>
	public void UseBoosterOnBlock(TileModel tm)
	{
		if (SelectedBooster != null && Board != null)
		{
			if (canUseBoosterOnTile(SelectedBooster.Type, tm))
			{
				_usingBooster = true;
				Board.ApplyBoosterAt(tm, SelectedBooster.Type);
				BoosterActivatedEvent.Invoke(SelectedBooster.Type, tm.X, tm.Y);
				// Consumption waits 1 s and is tied to this gameObject, so OnDestroy's
				// LeanTween.cancel drops it. The booster applied here is the one consumed,
				// even if the selection changes first.
				BoosterGameModel usedBooster = SelectedBooster;
				LeanTween.delayedCall(base.gameObject, 1f, delegate
				{
					if (usedBooster != null)
					{
						// Tutorial inventory is spent before real stock, so a tutorial use leaves
						// the count unchanged.
						if (usedBooster.HasTutorialInventory)
						{
							usedBooster.HasTutorialInventory = false;
						}
						else
						{
							usedBooster.ConsumeOne();
						}
						PlayerState.IncrementInt("boosters_lifetime." + usedBooster.Type.ToString().ToLower() + ".used", 1);
						BoosterUsedEvent.Invoke(usedBooster.Type);
						_usingBooster = false;
						// After use, every view is deselected and disabled.
						DisableBoosters();
					}
				});
			}
			else
			{
				Board.ApplyBoosterFailAt(tm);
			}
		}
	}

	/// <summary>
	/// Views are marked ready only while awaiting a move, and are left unchanged while the
	/// meter-filled tutorial plays.
	/// </summary>
	public void OnBoardStateChanged(BoardModel.BoardState bs)
	{
		if (_boosters != null && _boosters.Length > 0)
		{
			bool flag = bs == BoardModel.BoardState.AWAITING_MOVE;
			if (!TutorialManager.IsPlayingMeterFilledTutorial())
			{
				SetAllBoardReady(flag);
			}
		}
	}

	public void SetAllBoardReady(bool isReady)
	{
		if (_views != null)
		{
			for (int i = 0; i < _views.Length; i++)
			{
				_views[i].SetBoardReady(isReady);
			}
		}
	}

	public void DisableBoosters()
	{
		if (_views != null)
		{
			for (int i = 0; i < _views.Length; i++)
			{
				_views[i].SetSelected(false);
				_views[i].DisableFromUse();
			}
		}
	}

	private void OnDestroy()
	{
		UnRegister();
		LeanTween.cancel(base.gameObject);
	}

	public void UnRegister()
	{
		if (Board != null)
		{
			Board.UnregisterForBoardStateChangeEvent(OnBoardStateChanged);
		}
	}

	/// <summary>
	/// Dimming is reference counted in CameraEffects, so each selection must be matched by a
	/// deselection to lift it.
	/// </summary>
	private void onBoosterSelected(BoosterGameModel booster)
	{
		SelectedBooster = booster;
		CameraEffects.ShowDim(true);
		BoosterSelectedEvent.Invoke(booster.Type);
		SwapController.CanSwap = false;
		Log.Debug(this, "Booster select status: " + booster.Type);
	}

	private void onBoosterDeselected(BoosterGameModel booster)
	{
		SelectedBooster = null;
		CameraEffects.ShowDim(false);
		BoosterDeselectedEvent.Invoke(booster.Type);
		SwapController.CanSwap = true;
	}

	/// <summary>
	/// Returns the first view of that type, or null.
	/// </summary>
	public PowerupMenuObject GetView(BoosterType type)
	{
		PowerupMenuObject result = null;
		PowerupMenuObject[] views = _views;
		foreach (PowerupMenuObject powerupMenuObject in views)
		{
			if (powerupMenuObject.Type == type)
			{
				result = powerupMenuObject;
				break;
			}
		}
		return result;
	}

	public BoosterGameModel GetGameBooster(BoosterType type)
	{
		BoosterGameModel result = null;
		BoosterGameModel[] boosters = _boosters;
		foreach (BoosterGameModel boosterGameModel in boosters)
		{
			if (boosterGameModel.Type == type)
			{
				result = boosterGameModel;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the live array, not a copy, so changes to it reach this controller.
	/// </summary>
	public BoosterGameModel[] GetAllGameBoosters()
	{
		return _boosters;
	}
}
