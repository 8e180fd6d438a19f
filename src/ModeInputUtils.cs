/*
 * Reports whether mouse button 0 was released this frame over a 2D collider on the given
 * transform. It uses the board camera when the in-game root exists, else the main camera. A
 * zero-direction ray returns the colliders overlapping the pointer's world position.
 */
using UnityEngine;

/// <summary>
/// Utility class for performing checks / calculations on input.
/// </summary>
public static class ModeInputUtils
{
  public static bool IsTouchUp(Transform transformToTouch)
  {
    bool isTouching = false;
    Camera cameraView = Camera.main;
    if(InGameRoot.instance != null)
    {
      cameraView = InGameRoot.instance.BoardCamera;
    }
    if(cameraView != null && Input.GetMouseButtonUp(0)) 
    {
      Vector3 mousePosInScreenSpace = cameraView.ScreenToWorldPoint(Input.mousePosition);

      RaycastHit2D[] hits = Physics2D.RaycastAll((Vector2)mousePosInScreenSpace, Vector2.zero, Mathf.Infinity);
      foreach(RaycastHit2D hit in hits) 
      {
        if (hit && hit.transform == transformToTouch)
        {
          isTouching = true;
          break;
        }
      }
    }

    return isTouching;
  }

}
