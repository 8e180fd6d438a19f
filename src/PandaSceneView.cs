/*
 * Loads the panda and a waffle barrel under this object and drives their reactions to board
 * events. Once enabled it listens for block breaks, goal completion, running out of moves and
 * purchased moves. A broken waffle block is re-sorted after its break delay, and one second later
 * it counts as landed: the barrel plays its collect animation and shows a fill tier based on
 * waffle goal progress, and the panda eats. Goal completion hides the barrel tiers, makes the
 * panda win and tips the barrel. Running out of moves makes the panda lose.
 */
using System;
using UnityEngine;

/// <summary>
/// Controller for our panda scene and level 1 interactable objects (panda and our barrel).
/// </summary>
public class PandaSceneView : MonoBehaviour
{
  // panda
  private const string _wonParam = "Win";
  private const string _collectParam = "Collect";
  private const string _pandaMouthLocatorName = "food_locator";
  // wrapper object
  private InGameView _myGameView;
  /// <summary>
  /// Cleared on disable, so a later enable fetches the view and registers again.
  /// </summary>
  private bool _initialized = false;
  private string _queuedAnimation;
  private Panda _panda;
  // barrel
  private WaffleBarrel _barrel;
  private Animator _barrelAnimator;
  [SerializeField] Transform _pandaParent;
  [SerializeField] Transform _barrelLocator;
  [SerializeField] Transform _waffleCollectLocator;

  /// <summary>
  /// Each landing schedules a reset 0.1 s later, so landings within that window share one particle
  /// effect and sound pair.
  /// </summary>
  private bool _waffleLandEffectIsPlaying;

  // leaf particle system
  [SerializeField] private EffectController _leafEffect;

  public Vector3 WaffleCollectPosition
  {
    get
    {
      Vector3 pos = Vector3.zero;
      if(_waffleCollectLocator != null)
      {
        pos = _waffleCollectLocator.position;
      }
      return pos;
    }
  }

  /// <summary>
  /// Runs once, not on each enable. The two loads finish independently and in either order, so code
  /// that uses _panda, _barrel or _barrelAnimator checks them for null until they arrive.
  /// </summary>
  private void Start()
  {
    string animalPrefabName = AnimalConfig.instance.GetAnimalPrefabName("panda");
    // With no panda prefab name in config, no panda loads and every panda reaction is skipped.
    if(animalPrefabName != null)
    {
      AssetLoader.Spawn<BoardAnimalLoader>(gameObject, 
        animalPrefabName, new AssetLoader.SpawnCB(AnimalLoaded));
    }
    AssetLoader.Spawn<BoardAnimalLoader>(gameObject, 
      "PfBarrel.prefab", new AssetLoader.SpawnCB(BarrelLoaded));
  }

  protected void OnEnable()
  {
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
      LeanTween.cancel(gameObject);
      UnregisterForEvents();
    }
  }

  public void RegisterForEvents() 
  {
    // If the view or a model is missing at enable, none of these events are heard until a later
    // enable succeeds.
    if(_myGameView != null && _myGameView.MyInGameModel != null && _myGameView.MyInGameModel.MyBoardModel != null)
    {
      _myGameView.MyInGameModel.MyBoardModel.RegisterForBlockBreakEvent(onBreak);
      _myGameView.MyInGameModel.GoalCompletedEvent.Register(onGoalsCompleted);
      _myGameView.MyInGameModel.MyMovesModel.OutOfMovesEvent.Register(onOutOfMoves);
      WorldEventManager.RegisterForEvent(WorldEventType.MOVES_PURCHASED, onMovesPurchased);
    }
  }

  public void UnregisterForEvents() 
  {
    if(_myGameView != null && _myGameView.MyInGameModel != null && _myGameView.MyInGameModel.MyBoardModel != null)
    {
      _myGameView.MyInGameModel.MyBoardModel.UnregisterForBlockBreakEvent(onBreak);
      _myGameView.MyInGameModel.GoalCompletedEvent.UnRegister(onGoalsCompleted);
      _myGameView.MyInGameModel.MyMovesModel.OutOfMovesEvent.UnRegister(onOutOfMoves);
    }
    WorldEventManager.UnRegisterForEvent(WorldEventType.MOVES_PURCHASED, onMovesPurchased);
  }

  void onMovesPurchased(object param = null)
  {
    if(_panda != null)
    {
      Animator pandaAnim = _panda.GetComponentInChildren<Animator>();
      if(pandaAnim != null)
      {
        // Plays the "PlayOnAnim" state directly on the panda's animator instead of going through
        // Panda's triggers.
        pandaAnim.Play("PlayOnAnim");
      }
    }
  }

  public void AnimalLoaded(GameObject animal)
  {
    if(animal != null)
    {
      Util.SetLayerAll(animal, LayerMask.NameToLayer("BoardBackground"));
      // The panda is stored and parented only when a parent is configured. Without one, _panda
      // stays null and the panda never reacts.
      if(_pandaParent != null) 
      {
        _panda = animal.GetComponent<Panda>();
        animal.transform.SetParent(_pandaParent,false);
        SoundManager.PlaySFX("panda_entrance");
        SoundManager.PlaySFX("panda_idle");
      }
    }
    // Runs even when the load returned no object.
    if(_leafEffect != null)
    {
      _leafEffect.PlayEffect();
    }
  }

  public void BarrelLoaded(GameObject barrel)
  {
    if(barrel != null)
    {
      Util.SetLayerAll(barrel, LayerMask.NameToLayer("BoardBackground"));
      // Without a locator the barrel's references are not stored, so every barrel reaction is
      // skipped.
      if(_barrelLocator != null)
      { 
        _barrelAnimator = barrel.GetComponentInChildren<Animator>();
        _barrel = barrel.GetComponent<WaffleBarrel>();
        barrel.transform.position = _barrelLocator.position;
      }
    }
  }

  private void onGoalsCompleted()
  {
    // used for hiding waffle barrel tiers.
    if(_barrel)
    {
      //run after the water bar hides itself
      LeanTween.delayedCall(gameObject, .17f, () => {
        _barrel.HideAllTiers();
      });
    }

    // trigger panda animation.
    if(_panda != null)
    {
      _panda.Win();
    }

    // trigger win basket animation.
    if(_barrelAnimator != null)
    {
      _barrelAnimator.SetTrigger(_wonParam);
      SoundManager.PlaySFX("basket_tipover");
    }
  }

  private void onOutOfMoves()
  {
    // trigger panda animation.
    if(_panda != null)
    {
      _panda.Lose();
    }
  }

  // for waffle breaking / particles
  private void onBreak(TileModel tm, BlockModel bm, bool ignoreEffect, float delay)
  {
    // Only waffle breaks react; other block types do nothing here.
    if(bm.Type == BlockTypes.WAFFLE)
    {
      TileView tileView = BoardUtil.BoardView.GetTile(tm.X, tm.Y, false);

      if(tileView != null)
      {
        BlockView blockView = tileView.GetSwappableBlock();
        if(blockView != null)
        {
          // Keyed to the block view's object, so cancelling this view's tweens does not stop the
          // sorting change.
          LeanTween.delayedCall(blockView.gameObject, delay, () => {
            // sorting waffles below water bars but above obstacles
            if (blockView.GetSpriteSortingLayer() != "Booster") {
              blockView.SetSpriteSortingLayer("Foreground");
              blockView.SetSpriteSortingOrder(1);
            }
          });
        }
      }

      // when the waffle lands basket / panda anims start here
      float animationDelay = 1.0f;      
      // Landing time is the break delay plus one second, so a waffle broken with delay 0.25 is
      // collected 1.25 s later. The call is keyed to this object, so disabling drops pending
      // landings.
      LeanTween.delayedCall(gameObject, delay + animationDelay, collectWaffle);
    }
  }

  private void collectWaffle()
  {
    // triggers when waffle pops into barrel
    if(_barrelAnimator != null)
    {
      _barrelAnimator.SetTrigger(_collectParam);

      // update barrel tier based on collection progress
      InGameModel inGame = BoardUtil.InGameModel;
      if(inGame != null)
      {
        // find waffle goal tracker
        GoalTrackerModel waffleGoal = null;
        // There is no break, so if several trackers target waffles the last one wins.
        foreach(GoalTrackerModel tracker in inGame.GoalTrackers)
        {
          if(tracker.MyGoal != null && tracker.MyGoal.BlockType == BlockTypes.WAFFLE)
          {
            waffleGoal = tracker;
          }
        }
          
        // Value > 0 keeps the division below from dividing by zero.
        if(waffleGoal != null && waffleGoal.MyGoal != null && waffleGoal.MyGoal.Value > 0)
        {
          float waffleProg = (float)waffleGoal.Progress/(float)waffleGoal.MyGoal.Value;
          if(_barrel != null)
          {
            // Truncation maps progress to a tier: 5 of 12 gives 0.4167 × 3 = 1.25, which is tier
            // 1. A finished goal gives 3, which SetTier clamps to the last tier the barrel has.
            int level = (int)(waffleProg * 3.0f);
            _barrel.SetTier((int)level);
          }

        }
      }

      if(!_waffleLandEffectIsPlaying)
      {
        // The effect appears 0.3 units above the barrel's animator.
        Vector3 position = _barrelAnimator.transform.position + Vector3.up * 0.3f;
        ParticleManager.instance.CreateEffect(ParticleManager.instance.PandaWaffleLandEffect, position);
        _waffleLandEffectIsPlaying = true;
        SoundManager.PlaySFX("bamboo_collected_in_basket");
        SoundManager.PlaySFX("basket_squash_stretch");
      }

      LeanTween.delayedCall(gameObject, .1f, () => { 
        _waffleLandEffectIsPlaying = false;
      });
    }

    // Runs even when the barrel has not loaded. Panda.Collect ignores calls during its one-second
    // cooldown and after a win or loss.
    if(_panda != null)
    {
      _panda.Collect();
    }
  }

  private void PlayGameLostAnimation()
  {
    if(_panda != null)
    {
      _panda.Lose();
    }
  }

  public void OnDestroy(){
    // Drops delayed calls keyed to this object: tier hiding, pending landings and the effect
    // reset.
    LeanTween.cancel(gameObject);
  }
}
