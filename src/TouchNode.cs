using UnityEngine;

/// <summary>
/// A map node that produces an output when tapped. 
/// </summary>
public class TouchNode : MapNode 
{
  public TouchNode() 
  {
  }

  /// <summary>
  /// Called when the node has been tapped.
  /// </summary>
  public override void OnTap()
  {
    if(CanSelect()) 
    {
      PlayTouchAnim();
    }
  }

  protected virtual void PlayTouchAnim()
  {
    // Taps are ignored while any tween runs on this node, so baseY is never captured mid-bounce
    // and the node always settles at its resting height.
    if(!LeanTween.isTweening(gameObject))
    {
      // sfx
      SoundManager.PlaySFX("button_press");
      // anim
      float baseY = gameObject.transform.localPosition.y;
      // Rises 0.5 units in 0.1s, then bounces back over 0.5s.
      LeanTween.moveLocalY(gameObject, baseY + 0.5f, 0.1f)
      .setEase(LeanTweenType.easeOutCubic)
      .setOnComplete(() => {
        LeanTween.moveLocalY (gameObject, baseY, 0.5f)
        .setEase(LeanTweenType.easeOutBounce);
      });
    }
  }
}
