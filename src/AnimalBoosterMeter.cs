/*
 * Tracks how many blocks of the goal colour the player breaks and shows that count as a fill meter
 * whose fraction is saved in DeviceState between levels. Init reads the saved fraction and picks
 * the goal. It subscribes to the board's break and state-change events and to the meter-purchased
 * world event, and OnDestroy removes those subscriptions. Each matching break raises _current, and
 * updateFill writes the clamped fraction back to storage. When the board settles with the meter
 * full, setToActive shows the highlight and booster icons, and Use drains the meter back to zero.
 * Use and GameComplete do nothing until Init has set _init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnimalBoosterMeter : MonoBehaviour {
	public WinStreakBoosterSequence 	AnimationSequencePrefab = null;
	public GameObject					ActiveHighlight = null;
	public Image                        Booster1;
	public Image                        Booster2;
	public Image                        PieceIcon = null;
	public GameObject                   Meter;

	[HideInInspector]
	public int CollectedInLevel = 0;

	public Image Fill = null;
	public EffectController ActivatedEffect = null;
	
	/// <summary>
	/// Raw count of goal-colour breaks, not a fraction; the fill is _current / _goal.Value.
	/// </summary>
	private float 		_current = 0f;
	private Goal 		_goal = null;
	private BoardModel 	_board = null;
	/// <summary>
	/// Set true in Start and false in GameComplete, after which breaks stop counting and drain no
	/// longer re-shows the meter.
	/// </summary>
	private bool    	_canCollect = false;
	private bool		_init = false;

	private void Start() {
		_canCollect = true;
		// The meter starts collapsed on x and only appears once animateIn scales it to full size.
		Meter.transform.localScale = new Vector3( 0,1,1 );
	}

	public void Init( int level ) {
		int lastLevelPlayed = DeviceState.GetLastLevelPlayed();
		// Saved progress is cleared only when the AnimalBoostersReset flag is on and the player
		// moved to a different level or no level was recorded (-1), so replaying the same level
		// keeps it.
		if ( lastLevelPlayed != level || lastLevelPlayed == -1 ) {
			if ( GameConfig.instance.AbTests.AnimalBoostersReset ) {
				DeviceState.SetAnimalMeterPercent( 0f );
			}
		}
		DeviceState.SetLastLevelPlayed( level );

		WorldEventManager.RegisterForEvent( WorldEventType.ANIMAL_METER_PURCHASED, meterPurchased );

		setGoal();
		float percent = DeviceState.GetAnimalMeterPercent();

        // A saved fraction of exactly 1 skips animateIn, so a full meter stays collapsed.
        if ( percent != 1f ) {
            animateIn();
        }

		// Example: goal Value 6 with a saved 0.5 gives _current 3.
		_current = _goal.Value * percent;

		_board = BoardUtil.BoardModel;
		if ( _board != null ) {
			_board.RegisterForBlockBreakEvent( onBreak );
			_board.RegisterForBoardStateChangeEvent( stateChanged );
		}

		updateFill();
		
		CollectedInLevel = 0;
		_init = true;
	}

	private void animateIn() {
		LeanTween.scale( Meter, Vector3.one, 0.5f ).setDelay( 1.5f ).setEase( LeanTweenType.easeOutBack );
	}

	private void animateOut() {
		LeanTween.scale( Meter, Vector3.zero, 0.5f ).setEase( LeanTweenType.easeInBack );
	}

	public bool IsFull() {
		bool isFull = false;
		if ( _goal != null ) {
			isFull = ( _current >= _goal.Value );
		}
		return ( isFull );
	}

	public void Use() {
		// Does nothing before Init or while the count is below the goal value.
		if ( _init && IsFull() ) {
			if ( ActivatedEffect != null ) {
				ActivatedEffect.PlayEffect();
			}

			drain();

			ServiceManager.Analytics.IncrementAnimalPowerupTriggerCount();
			WorldEventManager.TriggerEvent( WorldEventType.ANIMAL_BOOSTER_USED );
		}
	}

	private void drain() {
		// The tween animates the fill down from its current clamped fraction, while _current and
		// storage reset to zero at once rather than when the tween ends.
		float percentVal = _current / _goal.Value;
		percentVal = Mathf.Clamp( percentVal, 0, 1f );
		LeanTween.value( gameObject, percentVal, 0, 0.5f ).setOnUpdate( ( float value ) => {
			Fill.fillAmount = value;
		} );
		DeviceState.SetAnimalMeterPercent( 0f );
		_current = 0f;

		// When called from GameComplete, _canCollect is already false, so the meter is not
		// re-shown.
		if ( ActiveHighlight != null && _canCollect ) {
			ActiveHighlight.SetActive( false );
			animateIn();
		}
	}

	public void GameComplete() {
		if ( _init ) {
			_canCollect = false;
			if ( GameConfig.instance.AbTests.AnimalBoostersReset ) {
				drain();

				// Meter should scale out and destroy well after the game has been lost
				LeanTween.delayedCall( gameObject, 1f, animateOut );
			}
		}
	}

	private void setGoal() {
		if ( BoardUtil.InGameModel != null && BoardUtil.InGameModel.MyLevelDefinition != null ) {
			_goal  = BoardUtil.InGameModel.MyLevelDefinition.BoosterGoal;
		}
		if ( _goal == null ) {
			Log.Warning( typeof( AnimalBoosterMeter ), "No animal booster goal, use default RED 6" );
			// Fallback goal is breaking 6 red match blocks.
			_goal = new Goal( Goal.GoalTypes.Break, BlockColors.RED, BlockTypes.MATCH, 6, 0 );
		}

		if ( PieceIcon != null ) {
			string blockType = BlockModel.TypeStrFromTypeColor( _goal.BlockType, _goal.Color );
			PieceIcon.sprite = LevelEditor.LevelEditorUtil.GetSpriteForBlockType( blockType );
		}
	}

	private void onBreak( TileModel tm, BlockModel bm, bool ignoreEffect = false, float delay = 0f ) {
		// Only the block colour is compared; the goal's block type is not checked.
		if( bm != null && bm.Color == _goal.Color && _canCollect  ) {
			CollectedInLevel++;

			if ( _canCollect ) {
				// Example: with Value 6, the sixth break makes _current 6 and IsFull true; later
				// breaks keep raising _current, but the fill stays clamped at 1.
				_current++;
				updateFill();
			}
		}
	}

	private void stateChanged( BoardModel.BoardState state ) {
		// Checks wait for the AWAITING_MOVE state, so the meter reacts only once the board settles.
		if ( state == BoardModel.BoardState.AWAITING_MOVE ) {
			// Show tutorial when the meter is filled
			bool shouldShowFilledTutorial = ( !PlayerState.IsTutorialCompleted( "MeterFilledTutorial" ) && IsFull() );
			// The tutorial is marked complete right after it plays, so it shows only once.
			if( shouldShowFilledTutorial ) {
				TutorialManager.instance.PlayTutorial( "MeterFilledTutorial", false );
				PlayerState.TutorialCompleted( "MeterFilledTutorial", true );
			}

			// The activeSelf check keeps setToActive from repeating on every later settle while
			// the meter stays full.
			if ( IsFull() && ActiveHighlight != null && !ActiveHighlight.activeSelf ) {
				setToActive();
			}
		}
	}

	private void setToActive() {
		ServiceManager.Analytics.RecordAnimalPowerupMeterFilled();
		animateOut();
		SoundManager.PlaySFX( "animal_booster_meter_full" );
		// The 0.5 s delay matches animateOut's 0.5 s tween, so the highlight appears after the
		// meter has scaled away.
		LeanTween.delayedCall( gameObject, 0.5f, () => {
			if ( ActivatedEffect != null ) {
				ActivatedEffect.PlayEffect();
			}
			if ( BoardUtil.InGameView != null && BoardUtil.InGameView.InGameMenu != null ) {
				GameObject mapAnimal = BoardUtil.InGameView.InGameMenu.GetMapAnimal();
				if ( mapAnimal != null ) {
					AnimalController ac = mapAnimal.GetComponent<AnimalController>();
					if ( ac != null ) {
						float animLength = ac.PlayAnim( AnimalConfig.instance.GameboardPoke );
						LeanTween.delayedCall( gameObject, animLength, () => {
							if ( ac != null ) {
								ac.PlayAnim( AnimalConfig.instance.GameboardIdle );
							}
						} );
					}
				}
			}
			ActiveHighlight.SetActive( true );
			AnimalData ad = AnimalConfig.instance.GetAnimal( PlayerState.GetFavoriteCreature() );
			if ( ad != null ) {
				List<BlockTypes> boosters =  ad.GetBoosters();
				if ( boosters != null ) {
					// With one booster the second icon is hidden; with two, both pop in, the
					// second 0.1 s later; other counts leave the icons as they were.
					if ( boosters.Count == 1 ) {
						Booster1.sprite = AnimalBoosterPurchaseMenu.SpriteFromType( boosters[0] );
						Booster2.gameObject.SetActive( false );
						Booster1.transform.localScale = Vector3.zero;
						LeanTween.scale( Booster1.gameObject, Vector3.one, 0.3f ).setEase( LeanTweenType.easeOutBack );
					}
					else if ( boosters.Count == 2 ) {
						Booster1.sprite = AnimalBoosterPurchaseMenu.SpriteFromType( boosters[0] );
						Booster2.sprite = AnimalBoosterPurchaseMenu.SpriteFromType( boosters[1] );
						Booster1.transform.localScale = Vector3.zero;
						LeanTween.scale( Booster1.gameObject, Vector3.one, 0.3f ).setEase( LeanTweenType.easeOutBack );
						Booster2.transform.localScale = Vector3.zero;
						LeanTween.scale( Booster2.gameObject, Vector3.one, 0.3f ).setEase( LeanTweenType.easeOutBack ).setDelay( 0.1f );
					}
				}
			}
		} );
	}

	private void meterPurchased( object param = null ) {
		// Rebuilds _current from the stored fraction rather than from the event parameter, then
		// activates the meter whether or not it is full.
		float percentVal = DeviceState.GetAnimalMeterPercent();
		SoundManager.PlaySFX( "create_butterfly" );
		_current = _goal.Value * percentVal;
		updateFill();
		setToActive();
	}

	private void updateFill() {
		if ( _goal != null && Fill != null ) {
			// The clamp keeps the stored fraction within 0..1 even when _current exceeds the goal.
			float percentVal = _current / _goal.Value;
			percentVal = Mathf.Clamp( percentVal, 0, 1f );
			Fill.fillAmount = percentVal;
			DeviceState.SetAnimalMeterPercent( percentVal );
		}
	}
	
	private void OnDestroy() {
		// Cancels pending tweens and delayed calls so none run against this destroyed object.
		LeanTween.cancel( gameObject );

		WorldEventManager.UnRegisterForEvent( WorldEventType.ANIMAL_METER_PURCHASED, meterPurchased );

		if ( _board != null ) {
			_board.UnregisterForBlockBreakEvent( onBreak );
			_board.UnregisterForBoardStateChangeEvent( stateChanged );
		}
	}
}
