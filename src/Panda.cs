using UnityEngine;

/// <summary>
/// Controller for our panda spine animation.
/// </summary>
public class Panda : MonoBehaviour
{
  public Vector3 MouthPosition
  {
    get
    {
      Vector3 pos = Vector3.zero;
      if(_pandaMouthLocator != null)
      {
        pos = _pandaMouthLocator.position;
      }
      return pos;
    }
  }

  [SerializeField] Transform _pandaMouthLocator;
  Animator _animator;
  EffectController _eatEffect;

  private bool _gameEnded;
  private bool _justAte;

  // how long until we can play the eating animation again
  private const float _eatBuffer = 1.0f;

  private void Awake()
  {
    _animator = gameObject.GetComponentInChildren<Animator>();
    _gameEnded = false;
    _justAte = false;
  }

  // possible animation states & variable declarations

  enum PandaTrigger {Idle, GameWon, GameLost, Collect, Poke};
  enum PandaBool {IsEating};

  public void Win()
  {
    // spawn a little eat effect until the anim hits the mouth
    _eatEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.PandaWaffleEatEffect, transform.position);

    _gameEnded = true;
    SoundManager.StopSFX("panda_idle");
    SoundManager.PlaySFX("panda_happy");
    setTrigger(PandaTrigger.GameWon);
  }

  public void Lose()
  {
    SoundManager.StopSFX("panda_idle");
    _gameEnded = true;
    setTrigger(PandaTrigger.GameLost);
  }

  /// <summary>
  /// Ignored once the game has ended. Otherwise throttled to one eat animation per _eatBuffer
  /// second.
  /// </summary>
  public void Collect()
  {
    if(!_gameEnded && !_justAte)
    {
      _justAte = true;

      // The integer Range returns 0 or 1, so the happy sound plays about half the time.
      if(Random.Range(0,2) == 1)
      {
        SoundManager.PlaySFX("panda_happy");
      }
      
      setTrigger(PandaTrigger.Collect);

      LeanTween.delayedCall(gameObject, _eatBuffer, () => {
        _justAte = false;
      });
    }
  }

  // @param animName desired panda trigger animation in state machine
  private void setTrigger(PandaTrigger animName)
  {
    if(_animator != null)
    {
      // The enum member names are used as the Animator parameter names, so renaming a member
      // breaks the state machine link.
      _animator.SetTrigger(animName.ToString());
    }
  }

  // @param animName desired panda bool animation (valid per state machine)
  // @param isTrue desired animation state (on / off)
  private void setBool(PandaBool animName, bool isTrue)
  {
    if(_animator != null)
    {
      _animator.SetBool(animName.ToString(), isTrue);
    }
  }

  /// <summary>
  /// Cleans up the win eat effect and cancels the pending reset of _justAte.
  /// </summary>
  public void OnDestroy()
  {
    if(_eatEffect != null)
    {
      Destroy(_eatEffect.gameObject);
      _eatEffect = null;
    }
    LeanTween.cancel(gameObject);
  }
}
