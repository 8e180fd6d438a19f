/*
 * Handles a thank-you popup: Awake points its canvas at the UI camera, and the first collect press
 * pops the menu and raises the park-unlock-dismissed world event, ignoring later presses.
 */
using UnityEngine;

public class SocialLoginThanksController : MonoBehaviour
{
    public Canvas CameraCanvas;

    private bool _isCollected;

    private void Awake()
    {
        if (CameraCanvas != null)
        {
            CameraCanvas.worldCamera = CameraManager.GetUICamera();
            CameraCanvas.planeDistance = 10.0f;
        }
    }

    public void CollectPressed()
    {
        if (!_isCollected)
        {
            _isCollected = true;
            MenuManager.PopMenu(gameObject);
            WorldEventManager.TriggerEvent(WorldEventType.PARK_UNLOCK_DISMISSED);
        }
    }
}
