/*
 * Runs a post-level piggy bank screen: it shows a pig model and a bank model sized by the coin
 * total, awards coins for newly earned stars, animates each coin falling into the bank, then pops
 * the menu. Start reads the stored coin count, requests the pig asynchronously and loads the bank
 * at once. When the pig arrives, tryPlay adds coins through PiggyBankManager and schedules every
 * visual step as a LeanTween delayed call on this object. Each landing coin advances coinCounter
 * and calls LoadBank, which swaps the bank model when the count crosses a size threshold.
 * OnDestroy cancels pending tweens and destroys coins still falling.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PostPiggyBankController : MonoBehaviour
{
  public Canvas MainCanvas;
  public Transform MainPanel;
  public Transform CoinParent;
  public Transform CoinRemoveParent;
  public GameObject CoinPrefab, CoinFxDefultLoc;
  public Transform BankParent;
  public Text PlusText;
  public GameObject BottomPanel;
  public Text BottomPanelText;

  private GameObject _pig, _bankObj;
  private Animation _bankAnim;

  /// <summary>
  /// Starts at -1 so the first LoadBank call never matches a size index and always spawns a bank.
  /// </summary>
  private int _loadedBank = -1;
  private List<GameObject> _coins = new List<GameObject>();
  /// <summary>
  /// Displayed coin total; it is raised by one as each accepted coin lands and drives both the text
  /// and the bank size.
  /// </summary>
  private int coinCounter;
  /// <summary>
  /// Makes Exit schedule the menu pop only once, although a missing pig, a missing CoinPrefab and
  /// the end of the sequence can each call it.
  /// </summary>
  private bool _exiting;
  private int _coinAdded;

  private GameObject _coinSlotLoc;
  private const string COIN_SLOT_LOC = "CoinLocator";

  private Vector3 pigLoc = new Vector3(-45, -48, -100);

  void Start()
  {
    if (MainCanvas != null)
      MainCanvas.worldCamera = CameraManager.GetUICamera();

    if (PlusText != null)
      PlusText.gameObject.SetActive(false);

    if (BottomPanelText != null)
    {
      // coinCounter is read from the manager only when the text exists; otherwise it stays 0 and
      // bank sizing starts from zero.
      coinCounter = PiggyBankManager.GetCoins();
      BottomPanelText.text = PiggyBankManager.GetCoinsString(coinCounter);
    }

    // pigLoaded runs later, when the spawn completes, and starts the coin sequence; LoadBank runs
    // now with the current count.
    AssetLoader.Spawn<AssetLoader>(this.gameObject, "PfBankPig.prefab", pigLoaded);  
    LoadBank();

  }

  private void LoadBank()
  {
    // A bank is spawned only when the size index changes, so calling this once per landed coin
    // costs nothing unless a threshold was crossed.
    int currIndex = GetBankIndex(coinCounter);
    if (currIndex != _loadedBank)
    {
      _loadedBank = currIndex;
      // SMALL, and any index not matched below, uses the small model.
      string bankAsset = "PfPiggyBank_small.prefab";
      if (currIndex == (int)PiggyBankManager.PigBankSize.FULL)
      {
        bankAsset = "PfPiggyBank_full.prefab";
      }
      else if (currIndex == (int)PiggyBankManager.PigBankSize.LARGE)
      {
        bankAsset = "PfPiggyBank_large.prefab";
      }
      else if (currIndex == (int)PiggyBankManager.PigBankSize.MEDIUM)
      {
        bankAsset = "PfPiggyBank_medium.prefab";
      }

      AssetLoader.Spawn<AssetLoader>(this.gameObject, bankAsset, delegate (GameObject chestObj)
      {
        // The spawn callback can arrive after this component is destroyed, which the this != null
        // check catches.
        if (chestObj != null && this != null && BankParent != null)
        {
          bool switchingBank = false; 
          GameObject prevBank = null; 
          // An existing bank means a size change: the switch effect plays and the old model is
          // kept until the new one finishes scaling in.
          if (_bankObj != null)
          {
            ParticleManager.instance.CreateEffect(getPiggySwitchEffect(currIndex), BankParent.transform.position, default(Quaternion), -1); 
            prevBank = _bankObj;
            switchingBank = true; 
            _bankObj = null;
            if (_bankAnim != null)
            {
              _bankAnim.Stop();
              _bankAnim = null;
            }
          }
          _bankObj = chestObj;
          _coinSlotLoc = Util.FindChildRecursive(chestObj, COIN_SLOT_LOC);
          if (_coinSlotLoc == null && CoinFxDefultLoc != null)
          {
            _coinSlotLoc = CoinFxDefultLoc; 
          }
          _bankObj.transform.SetParent(BankParent.transform);
          _bankObj.transform.localPosition = Vector3.zero;
          _bankObj.transform.localRotation = Quaternion.identity; 
          _bankAnim = _bankObj.GetComponentInChildren<Animation>();

          // The new bank grows from half size with an overshoot; the old bank is despawned only
          // when that scale completes, so both are briefly visible, and Coin_In replays after the
          // swap pause plus one drop interval.
          if (switchingBank)
          {
            _bankObj.transform.localScale = Vector3.one * 0.5f;
            if (_bankAnim != null)
            {
              _bankAnim.Stop();
            }
            LeanTween.delayedCall(gameObject, GameConfig.instance.UI.PiggyBankSwapPauseDuration + GameConfig.instance.UI.PiggyBankCoinDropInterval, delegate()
            {
              playPigCoinInAnimation(GameConfig.instance.UI.PiggyBankCoinDropInterval); 
            }); 
            LeanTween.scale(_bankObj, Vector3.one, 0.15f).setEase(LeanTweenType.easeOutBack).setOnComplete(delegate ()
            {
              SoundManager.PlaySFX("animal_booster_land");
              if (prevBank != null)
              {
                LeanTween.cancel(prevBank);
                AssetLoader.Despawn(this.gameObject, prevBank);
                prevBank = null;
              }
            });
          }
          else
          {
            _bankObj.transform.localScale = Vector3.one; 
          }
          Util.SetLayerAll(_bankObj, LayerMask.NameToLayer("AnimalUI")); 
        }
      });
    }
  }

  private EffectData getPiggySwitchEffect(int index)
  {
    EffectData switchPiggyEffect = ParticleManager.instance.PiggyBankSwitchSmallEffect;
    // Only LARGE uses the medium effect; MEDIUM and SMALL fall through to the small effect, and
    // FULL or higher uses the big one.
    if (index == (int)PiggyBankManager.PigBankSize.LARGE)
    {
      switchPiggyEffect = ParticleManager.instance.PiggyBankSwitchMedEffect;
    }
    else if (index >= (int)PiggyBankManager.PigBankSize.FULL)
    {
      switchPiggyEffect = ParticleManager.instance.PiggyBankSwitchBigEffect;
    }
    return switchPiggyEffect;
  }

  /// <summary>
  /// Thresholds are checked from the highest down and the first match wins. With MaxCoins 30, Gold
  /// 20 and Silver 10, a count of 9 gives SMALL, 10 MEDIUM, 25 LARGE and 30 FULL.
  /// </summary>
  private int GetBankIndex(int coinCount)
  {
    int index = (int)PiggyBankManager.PigBankSize.SMALL;
    if (coinCount >= GameConfig.instance.PiggyBank.MaxCoins)
    {
      index = (int)PiggyBankManager.PigBankSize.FULL;
    }
    else if (coinCount >= GameConfig.instance.PiggyBank.GoldThresholdAmount)
    {
      index = (int)PiggyBankManager.PigBankSize.LARGE;
    }
    else if (coinCount >= GameConfig.instance.PiggyBank.SilverThresholdAmount)
    {
      index = (int)PiggyBankManager.PigBankSize.MEDIUM;
    }
    return index;
  }

  private void pigLoaded(GameObject pig)
  {
    if (pig != null)
    {
      _pig = pig;
      AnimalController ac = pig.GetComponent<AnimalController>();

      if (ac != null)
      {
        ac.SetOrthographicMaterials();
        ac.PlayAnim("PiggyBank_Idle");
      }

      _pig.transform.SetParent(MainPanel);

      Util.ResetTransformLocal(_pig);
      _pig.transform.localRotation = Quaternion.Euler(0, 180, 0);
      _pig.transform.localPosition = pigLoc;
      _pig.transform.localScale = Vector3.one * 50;
      // The pig stays hidden until tryPlay confirms CoinPrefab is set.
      _pig.gameObject.SetActive(false);

      Util.SetLayerAll(_pig, LayerMask.NameToLayer("AnimalUI"));
      tryPlay();
    }
    else
    {
      // A failed pig spawn skips the whole coin sequence and just leaves the menu.
      Exit();
    }

  }

  private void tryPlay()
  {
    if (_pig != null)
    {
      if (CoinPrefab != null)
      {
        _pig.gameObject.SetActive(true);
        int newStars = GameManager.PostGameInfo.newStars;
        int oldStars = GameManager.PostGameInfo.stars;
        int coinsForStars = PiggyBankManager.GetCoinsForStars(oldStars, newStars, GameManager.IsHardLevel(GameManager.PostGameInfo.level)); 
        // The count returned here decides how many coins land; any coins up to coinsForStars
        // beyond it are shown as rejects.
        _coinAdded = PiggyBankManager.AddCoins(coinsForStars);
        float coinDelay = GameConfig.instance.UI.PiggyBankCoinDropInterval;
        // Running schedule time; each coin's spawn is queued at its current value.
        float delayCounter = 0.3f;
        float piggyCoinFallDur = GameConfig.instance.UI.PiggyBankCoinDropInterval;

        if (BoardUtil.BoardRoot == null)
        {
          _coinAdded = 3;
        }

        if (coinsForStars > 0)
        {
          if (_pig != null)
          {
            AnimalController ac = _pig.GetComponent<AnimalController>();
            if (ac != null)
            {
              ac.PlayAnim("PiggyBank_Celebrate");
            }
          }

          // Coin_In starts after the 0.3s lead plus one fall interval, which is when the first
          // coin lands.
          LeanTween.delayedCall(this.gameObject, delayCounter + piggyCoinFallDur, delegate()
          {
            playPigCoinInAnimation(coinDelay);
          });
        }

        SoundManager.PlaySFX("safari_meter_fill");

        int visAdded = 0;
        int newCoinCount = coinCounter; 
        // The loop runs synchronously, before any callback fires, so coinCounter stays constant
        // while delays are worked out here.
        for (int i = 0; i < _coinAdded; ++i)
        {
          float newDelay = 0;
          // Compares the size after this coin with the size before it. With coinCounter 9 and
          // Silver at 10, i = 0 gives MEDIUM against SMALL, so a swap pause is added before the
          // next coin drops.
          int index = GetBankIndex(coinCounter + i + 1); 
          int bankDif = index - GetBankIndex(newCoinCount);
          if (bankDif > 0)
          {
            newDelay = GameConfig.instance.UI.PiggyBankSwapPauseDuration;
          }
          newCoinCount++; 

          LeanTween.delayedCall(this.gameObject, delayCounter, delegate()
          {
            coinSpawn(true);
            LeanTween.delayedCall(this.gameObject, piggyCoinFallDur, delegate()
            {
              // visAdded and coinCounter are shared by all the closures, so each landing shows the
              // running total.
              visAdded++;
              SoundManager.PlaySFX("coin_into_piggy_bank");
              if (BottomPanel != null && BottomPanelText != null)
              {
                BottomPanelText.text = PiggyBankManager.GetCoinsString(++coinCounter);
                LeanTween.scale(BottomPanelText.gameObject, Vector3.one * 1.3f, 0.1f).setLoopPingPong().setRepeat(2);
              }
              LoadBank();
              if (PlusText != null)
              {
                PlusText.gameObject.SetActive(true);
                PlusText.text = visAdded.ToString();
              }

              if (_coinSlotLoc != null)
              {
                ParticleManager.instance.CreateEffect(ParticleManager.instance.PiggyBankCoinCollectEffect, _coinSlotLoc.transform.position, _coinSlotLoc.transform.rotation, -1);
              }
            });
          });

          // The next coin waits one drop interval, plus the swap pause if this coin enlarged the
          // bank.
          delayCounter += newDelay + coinDelay;
        }

        // Rejected coins are queued after every accepted coin, continuing the same schedule.
        if (_coinAdded < coinsForStars)
        {
          for (int i = _coinAdded; i < coinsForStars; ++i)
          {
            LeanTween.delayedCall(this.gameObject, delayCounter, delegate()
            {
              coinSpawn(false);
            });
            delayCounter += coinDelay;
          }
        }

        // Fires one fall duration after the last scheduled spawn, so the final coin has landed
        // before the bank idles and the menu exits.
        LeanTween.delayedCall(this.gameObject, delayCounter + piggyCoinFallDur, delegate ()
        {
          if (_bankAnim != null && _bankAnim["Idle"] != null)
          {
            _bankAnim.Play("Idle"); 
          }
          Exit();
        });
      }
      else
      {
        Exit();
      }
    }
  }

  /// <summary>
  /// Speeds the clip so it fits one coin interval: a 1s clip with a 0.25s interval plays at speed
  /// 4; time 0 restarts it from the beginning.
  /// </summary>
  private void playPigCoinInAnimation(float coinInterval, float time = 0)
  {
    if (_bankAnim != null && _bankAnim["Coin_In"] != null)
    {
      float coinInAnimLength = _bankAnim["Coin_In"].length; 
      float originalSpeed = _bankAnim["Coin_In"].speed;
      if (coinInterval > 0)
      {
        _bankAnim["Coin_In"].speed = coinInAnimLength / coinInterval;
      }
      _bankAnim["Coin_In"].normalizedTime = time; 
      _bankAnim.Play("Coin_In");
    }
  }

  private void coinSpawn(bool isAdded)
  {
    GameObject coin = Object.Instantiate(CoinPrefab);
    if (coin != null)
    {

      coin.transform.SetParent(CoinParent);
      Util.ResetTransformLocal(coin);
      coin.transform.localScale = new Vector3(27.2f, 34, 34);
      
      Vector3 coinEndPos = Vector3.zero;
      if (_coinSlotLoc != null)
      {
        // The coin starts at the slot's x and z but keeps its height under CoinParent; only y is
        // then tweened down to the slot.
        coin.transform.position = new Vector3(_coinSlotLoc.transform.position.x, coin.transform.position.y, _coinSlotLoc.transform.position.z);
        coin.transform.rotation = _coinSlotLoc.transform.rotation; 
        coinEndPos = _coinSlotLoc.transform.position;
      }
      else if (CoinFxDefultLoc != null)
      {
        coinEndPos = CoinFxDefultLoc.transform.position; 
      }

      _coins.Add(coin);

      Animator anim = coin.GetComponent<Animator>();
      if (anim != null)
      {
        anim.Play("Rotate");
      }

      float dur = GameConfig.instance.UI.PiggyBankCoinDropDuration;
      // coinDie receives the coin through the complete parameter; _coins keeps the destroyed
      // reference, which OnDestroy skips through IsNullOrDestroyed.
      LeanTween.moveY(coin, coinEndPos.y, dur).setEase(LeanTweenType.easeInQuad).setOnCompleteParam(coin).setOnComplete(coinDie);

      // Rejected coins get the reject particles and sound at the moment their fall ends.
      if (!isAdded)
      {
        LeanTween.delayedCall(this.gameObject, dur, delegate()
        {
          if (_coinSlotLoc != null)
          {
            EffectController particles = ParticleManager.instance.CreateEffect(ParticleManager.instance.PiggyBankCoinRejectEffect, _coinSlotLoc.transform.position, _coinSlotLoc.transform.rotation, -1);
            // The effect is parented to the slot so it follows the bank model.
            particles.transform.SetParent(_coinSlotLoc.transform); 
            particles.transform.localPosition = Vector3.zero; 
            particles.transform.rotation = Quaternion.identity;
          }
          SoundManager.PlaySFX("piggybank_full_coinreject");
        });
      }
    }
  }

  /// <summary>
  /// Takes object because LeanTween passes the onCompleteParam value untyped.
  /// </summary>
  private void coinDie(object coin)
  {
    if (coin != null)
    {
      Destroy(coin as GameObject);
    }
  }

  private void Exit()
  {
    if (!_exiting)
    {
      _exiting = true;
      // Pauses 1.25s so the last effects can be seen before the menu is popped.
      LeanTween.delayedCall(this.gameObject, 1.25f, delegate ()
      {
        MenuManager.PopNow("PostPiggyBankMenu");
      });
    }
  }

  void OnDestroy()
  {
    // Cancelling everything keyed to this object stops any pending coin, bank-swap or exit
    // callback from running after destruction.
    LeanTween.cancel(gameObject);
    if (_bankObj != null)
    {
      LeanTween.cancel(_bankObj); 
    }
    if (BottomPanelText != null)
    {
      LeanTween.cancel(BottomPanelText.gameObject);
    }
    if (PlusText != null)
    {
      LeanTween.cancel(PlusText.gameObject);
    }

    // Destroys coins still mid-fall; ones already removed by coinDie are skipped.
    for (int i = 0; i < _coins.Count; ++i)
    {
      if (!Util.IsNullOrDestroyed(_coins[i]))
      {
        LeanTween.cancel(_coins[i]);
        Destroy(_coins[i]);
      }
    }
    _coins.Clear();
  }
}
