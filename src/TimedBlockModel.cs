/*
 * Base for obstacle blocks that count down steps. Each TimerTick lowers the remaining count and
 * notifies listeners. The tick that finds the count at 1 calls the subclass's TriggerEffect
 * instead and leaves the count unchanged. Subclasses supply the effect and their JSON form. This
 * class reads a timer value and two property flags from JSON data and clones by round-tripping its
 * own JSON through Unity's JsonUtility.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using LitJson;

/// <summary>
/// A block model for an obstacle with a timer attached to it.
/// </summary>
[System.Serializable]
public abstract class TimedBlockModel : BlockModel
{
  public delegate void TimerTickHandler();
  public const string JSON_TIMER_TICK = "timer";

  /// <summary>
  /// Starts with an empty delegate, so raising the event needs no null check when nobody has
  /// registered.
  /// </summary>
  protected event TimerTickHandler _timerTickEvent = delegate{};
  [JsonInclude]
  protected int _stepsToTrigger = 0;
  public bool TimerActive = false;

  [LevelEditorVisible(typeof(int), "Timer")]
  public int StepsToTrigger {
    get {
      return _stepsToTrigger;
    }
    set {
      _stepsToTrigger = value;
    }
  }

  public void RegisterForTimerTick(TimerTickHandler handler)
  {
    _timerTickEvent += handler;
  }

  public void UnregisterForTimerTick(TimerTickHandler handler)
  {
    _timerTickEvent -= handler;
  }

  public void TimerTick() 
  {
    // Precondition: the count is positive. A block whose count reached 1 is expected to be gone
    // once its effect fires.
    Assert.That(_stepsToTrigger > 0, "The timed block should have been destroyed already!");
    // Example: starting at 3, the first tick goes to 2 and the second to 1, each raising the
    // event. The third tick triggers the effect and the count stays 1.
    if(_stepsToTrigger > 1) {
      _stepsToTrigger--;
      _timerTickEvent();
    } else {
      TriggerEffect();
    }
  }

  public void SetTimerTickCount(int tick)
  {
    _stepsToTrigger = tick;
  }

  public int GetTimerTickCount()
  {
    return _stepsToTrigger;
  }

  public override string ToJson(bool compressed = false, JsonWriter wr = null){
    return TimedBlockToJson(compressed, wr);
  }

  public static TimedBlockModel TimedModelFromJsonData(JsonData jsonData)
  {
    TimedBlockModel jsonBlockModel = null;
    if(jsonData != null)
    {
      // An object with a "name" key looks up a template and applies the optional "timer", "p2" and
      // "stun" keys. Any other data is read directly as a name string.
      if(jsonData.Keys.Contains("name"))
      {
        jsonBlockModel = GameResourceManager.instance.GetBlockModel((string)jsonData["name"]) as TimedBlockModel;
        if(jsonData.Keys.Contains(JSON_TIMER_TICK))
        {
          jsonBlockModel.SetTimerTickCount((int)jsonData[JSON_TIMER_TICK]);
        }
        if(jsonData.Keys.Contains("p2")) 
        { 
          // Only the key's presence matters; its value is not read.
          jsonBlockModel.Properties[(int)TimedBlockProperties.SameColor] = true; 
        }
        if(jsonData.Keys.Contains("stun"))
        { 
          jsonBlockModel.Properties[(int)TimedBlockProperties.Stunnable] = true; 
        }
      } else {
        jsonBlockModel = GameResourceManager.instance.GetBlockModel((string)jsonData) as TimedBlockModel;
      }
    }

    return jsonBlockModel;
  }

  public override BlockModel Copy()
  {
    // The copy holds only what this type's ToJson writes.
    TimedBlockModel copy = (TimedBlockModel)JsonUtility.FromJson(ToJson(), GetType());
    return copy;
  }

  public static TimedBlockModel TimedModelFromJson(string json)
  {
    TimedBlockModel copy = JsonUtility.FromJson<TimedBlockModel>(json);
    return copy;
  }

  /// <summary>
  /// Reads the number after the first dash: "x-4" gives 4. An empty token or one with no dash gives
  /// 0. Non-numeric text fails the assertion and, because TryParse sets its output to 0 on failure,
  /// also gives 0.
  /// </summary>
  public static int GetTimeTickNumber(string token){
    int timerTicks = 0;
    if(!string.IsNullOrEmpty(token)){
      int dashIndex = token.IndexOf("-");
      if(dashIndex != -1){
        string timerTickString = token.Substring(dashIndex+1);
        bool success = Int32.TryParse(timerTickString, out timerTicks);
        Assert.That(success, "Invalid argument in timer property token!");
      } 
    } 

    return timerTicks;
  }

  protected abstract void TriggerEffect();
  protected abstract string TimedBlockToJson(bool compressed = false, JsonWriter wr = null);
}
