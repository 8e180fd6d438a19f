/*
 * Shows one waffle fill object at a time. SetTier clamps the requested index into range and
 * activates only that entry. HideAllTiers deactivates every entry and also runs on Awake, so the
 * barrel starts empty.
 */
using UnityEngine;

public class WaffleBarrel : MonoBehaviour 
{
  [SerializeField] GameObject[] _waffleTiers;

  public void Awake()
  {
    HideAllTiers();
  }

  public void SetTier(int tier)
  {
    if(_waffleTiers != null)
    {
      // Example: with three tiers, 5 becomes 2 and -1 becomes 0.
      tier = Mathf.Clamp(tier, 0, _waffleTiers.Length - 1);

      for(int i = 0; i < _waffleTiers.Length; i++)
      {
        if(_waffleTiers[i] != null)
        {
          bool isActive = false;
          if(tier == i)
          {
            isActive = true;
          }
          _waffleTiers[i].SetActive(isActive);
        }
      }
    }
  }

  public void HideAllTiers()
  {
    if(_waffleTiers != null)
    {
      foreach(GameObject tier in _waffleTiers)
      {
        if(tier != null)
        {
          tier.SetActive(false);
        }
      }
    }
  }
}
