/*
 * Animates a streak cloud by moving each segment in a small looping circle. Each non-null
 * segment's phase is offset by a cascade delay, so the segments drift out of step. InitRewardInfo
 * builds comma-separated reward text from countable rewards and then from instant redeemable
 * rewards. OnPressCloud only checks that this text exists. OnDestroy cancels the tweens on the
 * cloud and on each segment.
 */
using System;
using UnityEngine;


public class LevelNodeStreakCloud : MonoBehaviour
{
  public Transform[] CloudSegments;
  public float CloudOscilateAmp = 0.1f;
  public float CloudOscilateFrequency = 1f;
  public float CloudCascadeDelay = 0.1f;

  private AnimalStreakItem _parentPanel;
  private string _rewardInfo;

  public void Awake()
  {
    OscilateClouds(CloudCascadeDelay, CloudOscilateFrequency, CloudOscilateAmp);
  }

  public void InitRewardInfo(AnimalStreakItem panel, CountablePregameItem[] rewards, SerializedRedeemableItem[] instantRewards)
  {
    _parentPanel = panel;

    _rewardInfo = string.Empty;
    for (int i = 0; i < rewards.Length; i++)
    {
      if (i > 0)
      {
        _rewardInfo += ", ";
      }
      _rewardInfo += PregameItemUtils.ToItemTitle(rewards[i].Item, rewards[i].Count);
    }

    for (int i = 0; i < instantRewards.Length; i++)
    {
      RedeemableItem item = RedeemableItem.Create(instantRewards[i]);
      if (item != null)
      {
        // A separator comes before an instant reward when it is not the first instant reward, or
        // when countable rewards already wrote text. A null item adds nothing.
        if (i > 0 || _rewardInfo.Length > 0)
        {
          _rewardInfo += ", ";
        }
        _rewardInfo += item.GetLocalization();
      }
    }
  }

  public void OnPressCloud()
  {
    if (_parentPanel != null && !string.IsNullOrEmpty(_rewardInfo))
    {
    }
  }

  protected void OscilateClouds(float cascadeDelay, float frequency, float amp)
  {
    float delay = 0;
    foreach (var segment in CloudSegments)
    {
      if (segment != null)
      {
        this.StartOscillation(segment.gameObject, segment.localPosition, delay, frequency, amp);
        // The delay grows only for non-null segments. For example, a 0.1 cascade gives phases of
        // 0, 0.1 and 0.2.
        delay += cascadeDelay;
      }
    }
  }

  public void StartOscillation(GameObject cloudObject, Vector3 center, float delay, float frequency, float amp)
  {
    if (frequency != 0)
    {
      // One tween from 0 to 1 lasts one period (1 / frequency seconds) and repeats forever. A
      // frequency of 0 starts no motion.
      LeanTween.value(
        cloudObject,
        0,
        1,
        1 / frequency).setOnUpdate((float val) =>
        {
          if (cloudObject != null)
          {
            Vector3 nextValue = center;
            // Sine on x and cosine on y trace a circle of radius amp around the start position.
            // The delay shifts the phase as a fraction of a turn, so 0.25 is a quarter turn.
            nextValue.x = nextValue.x + (Mathf.Sin(2 * Mathf.PI * (val + delay)) * amp);
            nextValue.y = nextValue.y + (Mathf.Cos(2 * Mathf.PI * (val + delay)) * amp);
            // The z value is kept from the current position, so only x and y oscillate.
            cloudObject.transform.localPosition = new Vector3(nextValue.x, nextValue.y, cloudObject.transform.localPosition.z);
          }
        }).setRepeat(-1);
    }
  }

  public void OnDestroy()
  {
    LeanTween.cancel(this.gameObject);
    foreach (var segment in CloudSegments)
    {
      if (segment != null)
      {
        LeanTween.cancel(segment.gameObject);
      }
    }
  }
}
