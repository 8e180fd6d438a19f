using UnityEngine;
using System;

/// <summary>
/// Drives the panda and the waffle barrel beside the board, reacting to waffle breaks, goal
/// completion and running out of moves.
/// </summary>
public class WaffleSceneView : MonoBehaviour
{	
	
	private const string _wonParam = "Win";
	private const string _collectParam = "Collect";
	private const string _pandaMouthLocatorName = "food_locator";

	// MARK - MEMBERS
	private InGameView _myGameView;
	/// <summary>
	/// Guards against registering or unregistering board events twice across repeated enable and
	/// disable cycles.
	/// </summary>
	private bool _initialized;
	private string _queuedAnimation;
	private Panda _panda;
	private WaffleBarrel _barrel;
	private Animator _barrelAnimator;

	[SerializeField]
	private Transform _pandaParent;
	
	[SerializeField]
	private Transform _barrelLocator;
	
	[SerializeField]
	private Transform _waffleCollectLocator;

	/// <summary>
	/// Falls back to the world origin when no collect locator is assigned, so callers always get a
	/// position.
	/// </summary>
	public Vector3 WaffleCollectPosition
	{
		get
		{
			Vector3 ret = Vector3.zero;
			
			if(_waffleCollectLocator!=null)
			{
				ret = _waffleCollectLocator.position;
			}

			return ret;
		}
	}

	[SerializeField]
	private EffectController _leafEffect;

	private bool _waffleLandEffectIsPlaying;

	private bool _tiersHidden;

	// MARK - LOADING STUFF
	protected void Start()
	{

		// get the pandas skeleton data and atlas asset path
		string panda_prefab_path = AnimalConfig.instance.GetAnimalPrefabName( "panda" );
		// With no prefab name the panda is never spawned, and every panda call below is skipped by
		// its null check.
		if( panda_prefab_path != null )
		{
			AssetLoader.Spawn<BoardAnimalLoader>(this.gameObject, panda_prefab_path, AnimalLoaded );
		}

		AssetLoader.Spawn<BoardAnimalLoader>(this.gameObject, "PfBarrel.prefab", BarrelLoaded );
	}

	// MARK - INITIALIZE / DISPOSE
	protected void OnEnable()
	{
		// The game view is captured on the first enable after each disable, so events bind to the
		// current model.
		if(!_initialized)
		{
			_initialized = true;
			_myGameView = BoardUtil.InGameView;
			RegisterForEvents();
		}
	}
	
	protected void OnDisable()
	{
		if(_initialized)
		{
			_initialized = false;
			// Cancels pending delayed calls so collect or tier callbacks never run while the view
			// is inactive.
			LeanTween.cancel(gameObject);
			UnregisterForEvents();
		}
	}
	
	public void RegisterForEvents()
	{ 
		// Registration happens only when the full model chain exists; if the model appears later,
		// no events are ever received.
		if( _myGameView!=null && _myGameView.MyInGameModel != null && _myGameView.MyInGameModel.MyBoardModel != null  ) {
			_myGameView.MyInGameModel.MyBoardModel.RegisterForBlockBreakEvent( onBreak );
			_myGameView.MyInGameModel.RegisterForGoalsCompletedEvent( onGoalsCompleted );
			_myGameView.MyInGameModel.MyMovesModel.RegisterForOutOfMovesEvent( onOutOfMoves );
		}
	}
	
	public void UnregisterForEvents()
	{
		if( _myGameView!=null && _myGameView.MyInGameModel != null && _myGameView.MyInGameModel.MyBoardModel != null ) {
			_myGameView.MyInGameModel.MyBoardModel.UnregisterForBlockBreakEvent( onBreak );
			_myGameView.MyInGameModel.UnregisterForGoalsCompletedEvent( onGoalsCompleted );
			_myGameView.MyInGameModel.MyMovesModel.UnregisterForOutOfMovesEvent( onOutOfMoves );
		}
	}

	public void AnimalLoaded( GameObject animal )
	{
		if( animal != null )
		{
			Util.SetLayerAll( animal, LayerMask.NameToLayer("BoardBackground")) ; // this game loads twice - needed for ui and board layer masks
		
			// parent  under the panda locator transform
			if( _pandaParent != null )
			{
				_panda = animal.GetComponent<Panda>();

				// Passing false keeps the panda's local transform relative to the parent instead
				// of preserving its world position.
				animal.transform.SetParent(_pandaParent, false);
				SoundManager.PlaySFX("panda_roll");
				SoundManager.PlaySFX("panda_idle");
			}		
		}

		// play confetti when panda appears
		if( _leafEffect != null )
		{
			_leafEffect.PlayEffect();
		}
	}

	public void BarrelLoaded( GameObject barrel )
	{
		if( barrel != null )
		{
			Util.SetLayerAll( barrel, LayerMask.NameToLayer("BoardBackground")); // this game loads twice - needed for ui and board layer masks
		
			// place at the barrel locator position
			if( _barrelLocator != null )
			{
				_barrelAnimator = barrel.GetComponentInChildren<Animator>();
				_barrel = barrel.GetComponent<WaffleBarrel>();
				// Only the world position is copied; the barrel keeps its own parent, unlike the
				// panda.
				barrel.transform.position = _barrelLocator.position;
			}
		}
	}

	void onGoalsCompleted()
	{
		// Hide waffle tiers (after a delay so that last waffle can collect)
		if ( _barrel )
		{
			// The last waffle lands 1.0s after its break, after this short delay, so its collect
			// sets no tier once the tiers are hidden.
			const float HIDE_TIERS_DELAY = 0.17f;
			LeanTween.delayedCall(gameObject, HIDE_TIERS_DELAY, () =>
			{
				_tiersHidden = true;
				_barrel.HideAllTiers();
			});
		}

		// tell the panda he won
		if( _panda != null )
		{
			_panda.Win();
		}
		
		// tell the barrel to gtfo
		if( _barrelAnimator != null )
		{
			_barrelAnimator.SetTrigger(_wonParam);
			SoundManager.PlaySFX("basket_tipover");
		}
	}
	
	void onOutOfMoves()
	{
		// tell the panda he lost
		if( _panda != null )
		{
			_panda.Lose();
		}
	}
	
	private void onBreak( TileModel tm, BlockModel bm, bool ignoreEffect, float delay)
	{
		// Only waffle blocks feed the barrel; other block types are ignored here.
		if( bm.Type == BlockTypes.WAFFLE )
		{
			// setup the tile's waffle for post break
			TileView tv = BoardUtil.BoardView.GetTile(tm.X, tm.Y, isValid: false);
			if( tv != null )
			{
				BlockView block = tv.GetSwappableBlock();
				// A waffle already on the booster layer keeps it, so boosters stay drawn above
				// waffles.
				if( block != null && block.GetSpriteSortingLayer() != "Booster" ) // keep waffles on top of tiles, but below boosters
				{
					block.SetSpriteSortingLayer("Foreground");
					block.SetSpriteSortingOrder(1);
				}
			}

			// Collection waits for the break delay plus one second, roughly the time the waffle
			// takes to fly to the barrel.
			LeanTween.delayedCall(gameObject, delay + 1.0f, collectWaffle);
		}
	}
	
	void collectWaffle()
	{
		// play pop animation if we haven't popped yet
		if( _barrelAnimator != null )
		{
			_barrelAnimator.SetTrigger(_collectParam);

			// Update tier
			InGameModel model = BoardUtil.InGameModel;
			if ( null != model )
			{
				// Get current progress for matching goal
				GoalTrackerModel goalModel = null;
			
				// If several trackers target waffles, the last one in the list wins.
				foreach( GoalTrackerModel m in model.GoalTrackers )
				{
					if( m.MyGoal != null && m.MyGoal.BlockType == BlockTypes.WAFFLE)
					{
						goalModel = m;
					}
				}
		
				if ( null != goalModel )
				{
					// A goal value of zero is skipped to avoid dividing by zero.
					if ( null != goalModel.MyGoal && goalModel.MyGoal.Value > 0 ) 
					{
						float ratio = (float) goalModel.Progress / (float) goalModel.MyGoal.Value;
						if( _barrel != null && !_tiersHidden )
						{
							// Maps progress to tiers 0 to 3, for example 5 of 12 gives 1.25 and
							// tier 1; a full goal gives 3.
							int tier = (int) (ratio * 3f);
							_barrel.SetTier( tier );
						}
					}
				}
			}

			// With the 0.1s reset below, waffles landing close together share one land effect.
			if( !_waffleLandEffectIsPlaying )
			{
				ParticleManager.instance.CreatePandaWaffleLandEffect(_barrelAnimator.gameObject.transform.position);
				_waffleLandEffectIsPlaying = true;
			}
			
			LeanTween.delayedCall(gameObject, 0.1f, delegate
			{
				_waffleLandEffectIsPlaying = false;
			});
			
			
		}

		// nom the waffle
		if( _panda != null )
		{
			_panda.Collect();
		}
	}
	
	private void PlayGameLostAnimation()
	{
		if( _panda != null )
		{
			_panda.Lose();
		}
	}

	// MARK - DESTROY
	public void OnDestroy()
	{
		// Clears any delayed calls still pending when the object is destroyed.
		LeanTween.cancel(gameObject);
	}
}
